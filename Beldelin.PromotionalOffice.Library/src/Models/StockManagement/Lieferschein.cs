/*
 * Models a delivery note as a CSLA business object that is built from a packing list and its
 * indent, loaded from a multi-result query, and saved through an insert or a narrow
 * timestamp-checked update. Creation copies customer, agent, contact and text data from the
 * indent, picks dispatch and post addresses from the order, indent position, betterment or storage
 * location, and turns packing-list positions and expenses into delivery-note positions. After an
 * insert, the stock removals are booked, indent manager quantities are adjusted, and the packing
 * list is closed and linked to the new note. Inserts and updates publish service bus events, and
 * Save reloads the saved note before returning it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using Csla;
using Csla.Core;
using Csla.Rules;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.RightsManagement;
using Beldelin.PromotionalOffice.Common.Security;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Beldelin.PromotionalOffice.Library.DialogModels.StorageLocationSelection;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;
using Beldelin.PromotionalOffice.Library.Models.StockManagement.Queries;
using Beldelin.PromotionalOffice.Library.SearchModels.Indent;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Library.Translation;
using Beldelin.PromotionalOffice.Module.Report;
using Beldelin.PromotionalOffice.Module.Translator;
using Beldelin.PromotionalOffice.Servicebus.Messages;
using Beldelin.PromotionalOffice.ServiceBus;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
	/// <summary>
	/// Root delivery note. It implements IOwner through OwnerType and OwnerId near the end of the
	/// class, where both report the Lieferschein reference type and the primary id.
	/// </summary>
	[Serializable()]
	[ReportType(ReportType.DeliveryNote)]
	public class Lieferschein : POBusinessObjectBase<Lieferschein>, IOwner
	{
		#region static fields

		/// <summary>
		/// Each registration backs a managed property below. FetchObject fills these by column
		/// ordinal with LoadProperty, and PrepareInsert and PrepareUpdate read them with
		/// ReadProperty, so renaming a registration changes all three places.
		/// </summary>
		private static readonly PropertyInfo<Library.Models.Common.OrderDeliveryNoteAddress> AddressProperty = RegisterProperty<Library.Models.Common.OrderDeliveryNoteAddress>(p => p.Address, "Address");
		private static readonly PropertyInfo<bool> SaleTaxFreeProperty = RegisterProperty<bool>(p => p.SaleTaxFree);
		private static readonly PropertyInfo<DeliveryPackageCollection> PackageListProperty = RegisterProperty<DeliveryPackageCollection>(p => p.PackageList);
		private static readonly PropertyInfo<long> InvoiceIdProperty = RegisterProperty<long>(p => p.InvoiceId);
		private static readonly PropertyInfo<long> PackingListIdProperty = RegisterProperty<long>(p => p.PackingListId);
		private static readonly PropertyInfo<long> LieferscheinNumberProperty = RegisterProperty<long>(p => p.LieferscheinNumber);
		private static readonly PropertyInfo<long> CustomerIdProperty = RegisterProperty<long>(p => p.CustomerId);
		private static readonly PropertyInfo<long> DebitorNumberProperty = RegisterProperty<long>(p => p.DebitorNumber);
		private static readonly PropertyInfo<long> CustomerDBCurrencyCopyIdProperty = RegisterProperty<long>(p => p.CustomerDBCurrencyCopyId);
		private static readonly PropertyInfo<long?> DispatchTypeIdProperty = RegisterProperty<long?>(p => p.DispatchTypeId);
		private static readonly PropertyInfo<long> CreatorIdProperty = RegisterProperty<long>(p => p.CreatorId);
		private static readonly PropertyInfo<long> AgentIdProperty = RegisterProperty<long>(p => p.AgentId);
		private static readonly PropertyInfo<long?> DeliveryTermIdProperty = RegisterProperty<long?>(p => p.DeliveryTermId);
		private static readonly PropertyInfo<long> PhoneContactDetailIdProperty = RegisterProperty<long>(p => p.PhoneContactDetailId);
		private static readonly PropertyInfo<long> FaxContactDetailIdProperty = RegisterProperty<long>(p => p.FaxContactDetailId);
		private static readonly PropertyInfo<long> MobilContactDetailIdProperty = RegisterProperty<long>(p => p.MobilContactDetailId);
		private static readonly PropertyInfo<long> SkypeContactDetailIdProperty = RegisterProperty<long>(p => p.SkypeContactDetailId);
		private static readonly PropertyInfo<long> HomePageContactDetailIdProperty = RegisterProperty<long>(p => p.HomePageContactDetailId);
		private static readonly PropertyInfo<long> IndentIdProperty = RegisterProperty<long>(p => p.IndentId);
		private static readonly PropertyInfo<long> DispatchTargetIdProperty = RegisterProperty<long>(p => p.DispatchTargetId);
		private static readonly PropertyInfo<long> PostTargetIdProperty = RegisterProperty<long>(p => p.PostTargetId);
		private static readonly PropertyInfo<long> OrderIdProperty = RegisterProperty<long>(p => p.OrderId);
		private static readonly PropertyInfo<Int32> StorageLocationIdProperty = RegisterProperty<Int32>(p => p.StorageLocationId);
		private static readonly PropertyInfo<Language> CustomerLanguageIdProperty = RegisterProperty<Language>(p => p.CustomerLanguageId);
		private static readonly PropertyInfo<Language> AgentLanguageIdProperty = RegisterProperty<Language>(p => p.AgentLanguageId);
		private static readonly PropertyInfo<bool> IsCanceledProperty = RegisterProperty<bool>(p => p.IsCanceled);
		private static readonly PropertyInfo<bool> HasBeenPrintedProperty = RegisterProperty<bool>(p => p.HasBeenPrinted);
		private static readonly PropertyInfo<bool> DiscountTypeProperty = RegisterProperty<bool>(p => p.DiscountType);
		private static readonly PropertyInfo<bool> IsClosedProperty = RegisterProperty<bool>(p => p.IsClosed);
		private static readonly PropertyInfo<bool> LieferscheinSuccessorProperty = RegisterProperty<bool>(p => p.LieferscheinSuccessor);
		private static readonly PropertyInfo<String> ColliProperty = RegisterProperty<String>(p => p.Colli);
		private static readonly PropertyInfo<String> TotalWeightProperty = RegisterProperty<String>(p => p.TotalWeight);
		private static readonly PropertyInfo<String> TrackingNumberProperty = RegisterProperty<String>(p => p.TrackingNumber);
		private static readonly PropertyInfo<String> LieferscheinNumberPrefixProperty = RegisterProperty<String>(p => p.LieferscheinNumberPrefix);
		private static readonly PropertyInfo<String> LieferscheinNumberSuffixProperty = RegisterProperty<String>(p => p.LieferscheinNumberSuffix);
		private static readonly PropertyInfo<string> NoticeProperty = RegisterProperty<string>(p => p.Notice);
		private static readonly PropertyInfo<string> WarningProperty = RegisterProperty<string>(p => p.Warning);
		private static readonly PropertyInfo<string> HeaderTextProperty = RegisterProperty<string>(p => p.HeaderText);
		private static readonly PropertyInfo<string> FooterTextProperty = RegisterProperty<string>(p => p.FooterText);
		private static readonly PropertyInfo<string> CustomerTextProperty = RegisterProperty<string>(p => p.CustomerText);
		private static readonly PropertyInfo<string> OwnTextProperty = RegisterProperty<string>(p => p.OwnText);
		private static readonly PropertyInfo<string> CustomerNameProperty = RegisterProperty<string>(p => p.CustomerName);
		private static readonly PropertyInfo<string> CustomerNameAffexProperty = RegisterProperty<string>(p => p.CustomerNameAffex);
		private static readonly PropertyInfo<string> CustomerNoticeProperty = RegisterProperty<string>(p => p.CustomerNotice);
		private static readonly PropertyInfo<string> CustomerWarningProperty = RegisterProperty<string>(p => p.CustomerWarning);
		private static readonly PropertyInfo<string> CreatorFirstNameProperty = RegisterProperty<string>(p => p.CreatorFirstName);
		private static readonly PropertyInfo<string> CreatorLastNameProperty = RegisterProperty<string>(p => p.CreatorLastName);
		private static readonly PropertyInfo<string> AgentFirstNameProperty = RegisterProperty<string>(p => p.AgentFirstName);
		private static readonly PropertyInfo<string> AgentLastNameProperty = RegisterProperty<string>(p => p.AgentLastName);
		private static readonly PropertyInfo<string> DeliveryTermShowProperty = RegisterProperty<string>(p => p.DeliveryTermShow);
		private static readonly PropertyInfo<string> DeliveryTermDescriptionProperty = RegisterProperty<string>(p => p.DeliveryTermDescription);
		private static readonly PropertyInfo<string> PhoneValueProperty = RegisterProperty<string>(p => p.PhoneValue);
		private static readonly PropertyInfo<string> FaxValueProperty = RegisterProperty<string>(p => p.FaxValue);
		private static readonly PropertyInfo<string> MobilValueProperty = RegisterProperty<string>(p => p.MobilValue);
		private static readonly PropertyInfo<string> SkypeValueProperty = RegisterProperty<string>(p => p.SkypeValue);
		private static readonly PropertyInfo<string> HomePageValueProperty = RegisterProperty<string>(p => p.HomePageValue);
		private static readonly PropertyInfo<string> DispatchTypeStringProperty = RegisterProperty<string>(p => p.DispatchTypeString);
		private static readonly PropertyInfo<string> DispatchTypeShowProperty = RegisterProperty<string>(p => p.DispatchTypeShow);
		private static readonly PropertyInfo<string> DispatchTypeDescriptionProperty = RegisterProperty<string>(p => p.DispatchTypeDescription);
		private static readonly PropertyInfo<SmartDate> DateInsertProperty = RegisterProperty<SmartDate>(p => p.DateInsert, "DateInsert");
		private static readonly PropertyInfo<PODate> WishDeliveryDateProperty = RegisterProperty<PODate>(p => p.WishDeliveryDate, "WishDeliveryDate");
		private static readonly PropertyInfo<SmartDate> DispatchTypeUpdateTimeProperty = RegisterProperty<SmartDate>(p => p.DispatchTypeUpdateTime, "DispatchTypeUpdateTime");
		/// <summary>
		/// ExportDate has a public getter only. It is loaded from column 66 on fetch and is not
		/// among the insert or update parameters.
		/// </summary>
		private static readonly PropertyInfo<SmartDate> ExportDateProperty = RegisterProperty<SmartDate>(p => p.ExportDate, "ExportDate", default(SmartDate));
		private static readonly PropertyInfo<Decimal> BuyingPriceProperty = RegisterProperty<Decimal>(p => p.BuyingPrice);
		private static readonly PropertyInfo<Decimal> SellingPriceProperty = RegisterProperty<Decimal>(p => p.SellingPrice);
		private static readonly PropertyInfo<Decimal> DiscountValueProperty = RegisterProperty<Decimal>(p => p.DiscountValue);
		private static readonly PropertyInfo<Decimal> CustomerCreditTotalProperty = RegisterProperty<Decimal>(p => p.CustomerCreditTotal);
		private static readonly PropertyInfo<PrimaryReferenceType> DispatchPrimaryReferenceTypeProperty = RegisterProperty<Beldelin.PromotionalOffice.Common.PrimaryReferenceType>(p => p.DispatchPrimaryReferenceType);
		private static readonly PropertyInfo<PrimaryReferenceType> PostPrimaryReferenceTypeProperty = RegisterProperty<Beldelin.PromotionalOffice.Common.PrimaryReferenceType>(p => p.PostPrimaryReferenceType);
		private static readonly PropertyInfo<string> CustomerTaxIdProperty = RegisterProperty<string>(p => p.CustomerTaxId);
		/// <summary>
		/// DateInsertMinimum is not read from the note's own row. PostFetch and both create methods
		/// fill it from the Limits/MinimumDeliveryNoteDate setting, and CheckMinimumDateRule
		/// compares the wish date against it.
		/// </summary>
		private static readonly PropertyInfo<DateTime?> DateInsertMinimumProperty = RegisterProperty<DateTime?>(p => p.DateInsertMinimum);
		private static readonly PropertyInfo<string> JobReferenceProperty = RegisterProperty<String>(p => p.JobReference);
		private static readonly PropertyInfo<string> DeliveryNoticeProperty = RegisterProperty<string>(p => p.DeliveryNotice);
		private static readonly PropertyInfo<string> ContactNoticeProperty = RegisterProperty<String>(p => p.ContactNotice);
		/// <summary>
		/// NotEmptyGuidRule in AddCustomRules checks this property with the message key
		/// PleaseSelectANumberRange. The create method fills it from the indent's NumberRangeId.
		/// </summary>
		protected static readonly PropertyInfo<Guid> NumberRangeIdProperty = RegisterProperty<Guid>(p => p.NumberRangeId);

		#endregion

		#region properties

		public string CustomerTaxId
		{
			get { return GetProperty(CustomerTaxIdProperty); }
			set { SetProperty(CustomerTaxIdProperty, value); }
		}

		public DateTime? DateInsertMinimum
		{
			get { return GetProperty(DateInsertMinimumProperty); }
			set { SetProperty(DateInsertMinimumProperty, value); }
		}

		public string JobReference
		{
			get { return GetProperty(JobReferenceProperty); }
			set { SetProperty(JobReferenceProperty, value); }
		}

		public string DeliveryNotice
		{
			get { return GetProperty(DeliveryNoticeProperty); }
			set { SetProperty(DeliveryNoticeProperty, value); }
		}

		public string ContactNotice
		{
			get { return GetProperty(ContactNoticeProperty); }
			set { SetProperty(ContactNoticeProperty, value); }
		}

		public Guid NumberRangeId
		{
			get { return GetProperty(NumberRangeIdProperty); }
			set { SetProperty(NumberRangeIdProperty, value); }
		}

		#endregion

		#region Fields

		/// <summary>
		/// Holds the row version. FetchObject loads it from column 60, PostInsert and PostUpdate
		/// replace it from output parameters, and PrepareUpdate sends it back so that the UPDATE
		/// only matches the row it was read from.
		/// </summary>
		private Byte[] timestamp = new Byte[8];
		/// <summary>
		/// Starts as an empty list for a new note. FetchChildren replaces it with the loaded
		/// positions, and the create methods and InsertExpensesFromPossibleExpensesList add to it.
		/// </summary>
		private LieferscheinPositionList lieferscheinPositions = LieferscheinPositionList.GetNewList();
		/// <summary>
		/// Candidate expense positions offered while creating. Only AddPossibleExpenseItem fills
		/// the list, and only entries whose AddNow is set reach the real positions through
		/// InsertExpensesFromPossibleExpensesList.
		/// </summary>
		private readonly DeliveryNotePossibleExpenseList _possibleDeliveryNoteExpenseList = DeliveryNotePossibleExpenseList.CreateNew();

		#endregion

		#region Contruction

		/// <summary>
		/// The constructors are protected, so instances come from the data portal through the
		/// static factory methods. The parameterless form passes false to the base, which makes the
		/// note a root object.
		/// </summary>
		protected Lieferschein()
			: base(false)
		{

		}

		protected Lieferschein(bool asChild)
			: base(asChild)
		{

		}

		protected Lieferschein(Csla.Data.SafeDataReader dr)
			: base(dr, false)
		{

		}

		protected Lieferschein(Csla.Data.SafeDataReader dr, bool asChild)
			: base(dr, asChild)
		{

		}

		#endregion

		#region Properties

		public String LieferscheinNumberPrefix
		{
			get { return GetProperty(LieferscheinNumberPrefixProperty); }
			set { SetProperty(LieferscheinNumberPrefixProperty, value); }
		}

		public Boolean HasBeenPrinted
		{
			get { return GetProperty(HasBeenPrintedProperty); }
			set { SetProperty(HasBeenPrintedProperty, value); }
		}

		public Int64 LieferscheinNumber
		{
			get { return GetProperty(LieferscheinNumberProperty); }
			internal set { SetProperty(LieferscheinNumberProperty, value); }
		}

		public String LieferscheinNumberSuffix
		{
			get { return GetProperty(LieferscheinNumberSuffixProperty); }
			set { SetProperty(LieferscheinNumberSuffixProperty, value); }
		}

		/// <summary>
		/// Cache behind LieferscheinNumberString. It stays null until the first read.
		/// </summary>
		private string lieferscheinNumberString = null;

		[Bindable(true)]
		public string LieferscheinNumberString
		{
			get
			{
				// The text is built on the first read and then reused. Later changes to the
				// number, prefix or suffix do not show until the internal setter puts a null or
				// empty value back. For example, prefix "LS", number 1234 and suffix "-A" give
				// "LS1234-A".
				if (string.IsNullOrEmpty(lieferscheinNumberString))
				{
					// A number of 0 shows the translated ProForma text in the customer's language.
					// The create methods in this class never set LieferscheinNumber, so a freshly
					// created note reads this way.
					if (LieferscheinNumber == 0)
					{
						lieferscheinNumberString = TranslatorClass.GetLanguageString("ProForma", CustomerLanguageId);
					}
					else
					{
						// The text is LieferscheinNumberPrefix, then the number, then
						// LieferscheinNumberSuffix, with no separators.
						lieferscheinNumberString = string.Format("{0}{1}{2}", LieferscheinNumberPrefix, LieferscheinNumber, LieferscheinNumberSuffix);
					}
				}

				return lieferscheinNumberString;
			}

			// Assigning a value overrides the built text. Assigning null or an empty string makes
			// the next read rebuild it.
			internal set { lieferscheinNumberString = value; }
		}

		public DateTime DateInsert
		{
			// The creation date is kept as a SmartDate. DateInsert returns its DateTime, and
			// DateInsertString returns its text form. There is no setter, so the date can only be
			// loaded on fetch or during create.
			get { return GetProperty(DateInsertProperty).Date; }
		}

		public String DateInsertString
		{
			get { return GetProperty(DateInsertProperty).Text; }
		}

		public string Notice
		{
			get { return GetProperty(NoticeProperty); }
			set { SetProperty(NoticeProperty, value); }
		}

		public string Warning
		{
			get { return GetProperty(WarningProperty); }
			set { SetProperty(WarningProperty, value); }
		}

		public Decimal BuyingPrice
		{
			get { return GetProperty(BuyingPriceProperty); }
			set { SetProperty(BuyingPriceProperty, value); }
		}

		public Decimal SellingPrice
		{
			get { return GetProperty(SellingPriceProperty); }
			set { SetProperty(SellingPriceProperty, value); }
		}

		public Decimal DiscountValue
		{
			get { return GetProperty(DiscountValueProperty); }
			set { SetProperty(DiscountValueProperty, value); }
		}

		public Boolean DiscountType
		{
			get { return GetProperty(DiscountTypeProperty); }
			set { SetProperty(DiscountTypeProperty, value); }
		}

		public Boolean IsClosed
		{
			get { return GetProperty(IsClosedProperty); }
			set { SetProperty(IsClosedProperty, value); }
		}

		/// <summary>
		/// LieferscheinSuccessor is loaded on fetch and sent on insert, but PrepareUpdate does not
		/// write it.
		/// </summary>
		internal Boolean LieferscheinSuccessor
		{
			get { return GetProperty(LieferscheinSuccessorProperty); }
			set { SetProperty(LieferscheinSuccessorProperty, value); }
		}

		public String HeaderText
		{
			get { return GetProperty(HeaderTextProperty); }
			set { SetProperty(HeaderTextProperty, value); }
		}

		public String FooterText
		{
			get { return GetProperty(FooterTextProperty); }
			set { SetProperty(FooterTextProperty, value); }
		}

		public String CustomerText
		{
			get { return GetProperty(CustomerTextProperty); }
			set { SetProperty(CustomerTextProperty, value); }
		}

		public String OwnText
		{
			get { return GetProperty(OwnTextProperty); }
			set { SetProperty(OwnTextProperty, value); }
		}

		public DateTime? WishDeliveryDate
		{
			// The stored PODate is cast back to a nullable DateTime, and the setter wraps any
			// value, null included, in a new PODate. The insert and update write its DBValue.
			get { return (DateTime?)GetProperty(WishDeliveryDateProperty); }
			set { SetProperty(WishDeliveryDateProperty, new PODate(value)); }
		}

		public Int32 StorageLocationId
		{
			get { return GetProperty(StorageLocationIdProperty); }
			set { SetProperty(StorageLocationIdProperty, value); }
		}

		public Int64 CustomerId
		{
			get { return GetProperty(CustomerIdProperty); }
			set { SetProperty(CustomerIdProperty, value); }
		}

		public Int64 DebitorNumber
		{
			get { return GetProperty(DebitorNumberProperty); }
			set { SetProperty(DebitorNumberProperty, value); }
		}

		public String CustomerName
		{
			get { return GetProperty(CustomerNameProperty); }
			set { SetProperty(CustomerNameProperty, value); }
		}

		public String CustomerNameAffex
		{
			get { return GetProperty(CustomerNameAffexProperty); }
			set { SetProperty(CustomerNameAffexProperty, value); }
		}

		public decimal CustomerCreditTotal
		{
			get { return GetProperty(CustomerCreditTotalProperty); }
			set { SetProperty(CustomerCreditTotalProperty, value); }
		}

		public String CustomerNotice
		{
			get { return GetProperty(CustomerNoticeProperty); }
			set { SetProperty(CustomerNoticeProperty, value); }
		}

		public String CustomerWarning
		{
			get { return GetProperty(CustomerWarningProperty); }
			set { SetProperty(CustomerWarningProperty, value); }
		}

		public Int64 CustomerDBCurrencyCopyId
		{
			get { return GetProperty(CustomerDBCurrencyCopyIdProperty); }
			internal set { SetProperty(CustomerDBCurrencyCopyIdProperty, value); }
		}

		public Int64? DispatchTypeId
		{
			get { return GetProperty(DispatchTypeIdProperty); }
			set { SetProperty(DispatchTypeIdProperty, value); }
		}

		public Int64 CreatorId
		{
			get { return GetProperty(CreatorIdProperty); }
			set { SetProperty(CreatorIdProperty, value); }
		}

		public String CreatorFirstName
		{
			get { return GetProperty(CreatorFirstNameProperty); }
			set { SetProperty(CreatorFirstNameProperty, value); }
		}

		public String CreatorLastName
		{
			get { return GetProperty(CreatorLastNameProperty); }
			set { SetProperty(CreatorLastNameProperty, value); }
		}

		public Int64 AgentId
		{
			get { return GetProperty(AgentIdProperty); }
			set { SetProperty(AgentIdProperty, value); }
		}

		public String AgentFirstName
		{
			get { return GetProperty(AgentFirstNameProperty); }
			set { SetProperty(AgentFirstNameProperty, value); }
		}

		public String AgentLastName
		{
			get { return GetProperty(AgentLastNameProperty); }
			set { SetProperty(AgentLastNameProperty, value); }
		}

		[Bindable(true)]
		public String AgentFullName
		{
			// Joins the two names with one space and no trimming. For example, "Anna" and "Berg"
			// give "Anna Berg", and a missing first name gives " Berg".
			get { return string.Format("{0} {1}", AgentFirstName, AgentLastName); }
		}

		public Int64? DeliveryTermId
		{
			get { return GetProperty(DeliveryTermIdProperty); }
			set { SetProperty(DeliveryTermIdProperty, value); }
		}

		public String DeliveryTermShow
		{
			get { return GetProperty(DeliveryTermShowProperty); }
			set { SetProperty(DeliveryTermShowProperty, value); }
		}

		public String DeliveryTermDescription
		{
			get { return GetProperty(DeliveryTermDescriptionProperty); }
			set { SetProperty(DeliveryTermDescriptionProperty, value); }
		}

		public Int64 PhoneContactDetailId
		{
			get { return GetProperty(PhoneContactDetailIdProperty); }
			set { SetProperty(PhoneContactDetailIdProperty, value); }
		}

		public String PhoneValue
		{
			get { return GetProperty(PhoneValueProperty); }
			set { SetProperty(PhoneValueProperty, value); }
		}

		public Int64 FaxContactDetailId
		{
			get { return GetProperty(FaxContactDetailIdProperty); }
			set { SetProperty(FaxContactDetailIdProperty, value); }
		}

		public String FaxValue
		{
			get { return GetProperty(FaxValueProperty); }
			set { SetProperty(FaxValueProperty, value); }
		}

		public Int64 MobilContactDetailId
		{
			get { return GetProperty(MobilContactDetailIdProperty); }
			set { SetProperty(MobilContactDetailIdProperty, value); }
		}

		public String MobilValue
		{
			get { return GetProperty(MobilValueProperty); }
			set { SetProperty(MobilValueProperty, value); }
		}

		public Int64 SkypeContactDetailId
		{
			get { return GetProperty(SkypeContactDetailIdProperty); }
			set { SetProperty(SkypeContactDetailIdProperty, value); }
		}

		public String SkypeValue
		{
			get { return GetProperty(SkypeValueProperty); }
			set { SetProperty(SkypeValueProperty, value); }
		}

		public Int64 HomePageContactDetailId
		{
			get { return GetProperty(HomePageContactDetailIdProperty); }
			set { SetProperty(HomePageContactDetailIdProperty, value); }
		}

		public String HomePageValue
		{
			get { return GetProperty(HomePageValueProperty); }
			set { SetProperty(HomePageValueProperty, value); }
		}

		public Language CustomerLanguageId
		{
			get { return GetProperty(CustomerLanguageIdProperty); }
			internal set { SetProperty(CustomerLanguageIdProperty, value); }
		}

		public Language AgentLanguageId
		{
			get { return GetProperty(AgentLanguageIdProperty); }
			internal set { SetProperty(AgentLanguageIdProperty, value); }
		}

		public Int64 IndentId
		{
			get { return GetProperty(IndentIdProperty); }
			set { SetProperty(IndentIdProperty, value); }
		}

		public Int64 InvoiceId
		{
			get { return GetProperty(InvoiceIdProperty); }
			set { SetProperty(InvoiceIdProperty, value); }
		}

		public Int64 PackingListId
		{
			get { return GetProperty(PackingListIdProperty); }
			set { SetProperty(PackingListIdProperty, value); }
		}

		/// <summary>
		/// The setter is private, so inside this class only MarkForCanceling sets IsCanceled to
		/// true. PrepareUpdate writes the flag to the IsCanceled column.
		/// </summary>
		public Boolean IsCanceled
		{
			get { return GetProperty(IsCanceledProperty); }
			private set { SetProperty(IsCanceledProperty, value); }
		}

		public PrimaryReferenceType DispatchPrimaryReferenceType
		{
			get { return GetProperty(DispatchPrimaryReferenceTypeProperty); }
			set { SetProperty(DispatchPrimaryReferenceTypeProperty, value); }
		}

		public Int64 DispatchTargetId
		{
			get { return GetProperty(DispatchTargetIdProperty); }
			set { SetProperty(DispatchTargetIdProperty, value); }
		}

		public PrimaryReferenceType PostPrimaryReferenceType
		{
			get { return GetProperty(PostPrimaryReferenceTypeProperty); }
			set { SetProperty(PostPrimaryReferenceTypeProperty, value); }
		}

		public Int64 PostTargetId
		{
			get { return GetProperty(PostTargetIdProperty); }
			set { SetProperty(PostTargetIdProperty, value); }
		}

		/// <summary>
		/// Returns the current backing list. FetchChildren swaps in a new list, so a reference
		/// taken before a fetch points to the old one.
		/// </summary>
		[Browsable(true)]
		public LieferscheinPositionList LieferscheinPositions => lieferscheinPositions;

		internal Int64 OrderId
		{
			get { return GetProperty(OrderIdProperty); }
			set { SetProperty(OrderIdProperty, value); }
		}

		/// <summary>
		/// A plain auto-property, not a managed one, so it is neither loaded nor saved. Save throws
		/// when it is true.
		/// </summary>
		public Boolean PrintOnly { get; set; }

		public String Colli
		{
			get { return GetProperty(ColliProperty); }
			set { SetProperty(ColliProperty, value); }
		}

		public String TotalWeight
		{
			get { return GetProperty(TotalWeightProperty); }
			set { SetProperty(TotalWeightProperty, value); }
		}

		public String TrackingNumber
		{
			get { return GetProperty(TrackingNumberProperty); }
			set { SetProperty(TrackingNumberProperty, value); }
		}

		public Library.Models.Common.OrderDeliveryNoteAddress Address
		{
			get
			{
				// The address holder is created on the first read when neither fetch nor create
				// has loaded one. Because of this, callers such as PostFetch and the report
				// salutations always get an object.
				if (!FieldManager.FieldExists(AddressProperty))
				{
					LoadProperty(AddressProperty, Library.Models.Common.OrderDeliveryNoteAddress.Create());
				}
				return GetProperty(AddressProperty);
			}
		}

		public bool SaleTaxFree
		{
			get { return GetProperty(SaleTaxFreeProperty); }
			set { SetProperty(SaleTaxFreeProperty, value); }
		}

		[Bindable(true)]
		public string DispatchTypeString
		{
			get { return GetProperty(DispatchTypeStringProperty); }
		}

		public string DispatchTypeShow
		{
			get { return GetProperty(DispatchTypeShowProperty); }
			internal set { SetProperty(DispatchTypeShowProperty, value); }
		}

		public string DispatchTypeDescription
		{
			get { return GetProperty(DispatchTypeDescriptionProperty); }
			internal set { SetProperty(DispatchTypeDescriptionProperty, value); }
		}

		internal SmartDate DispatchTypeUpdateTime
		{
			get { return GetProperty(DispatchTypeUpdateTimeProperty); }
			set { SetProperty(DispatchTypeUpdateTimeProperty, value); }
		}

		/// <summary>
		/// Read-only view of the export date loaded from the database; nothing in this class
		/// assigns it.
		/// </summary>
		public SmartDate ExportDate => GetProperty(ExportDateProperty);
		#endregion

		#region Business Rules

		/// <summary>
		/// Two rules run: the wish date must not be earlier than the configured minimum, and a
		/// number range must be chosen. DataPortal_Create with a packing-list id calls CheckRules
		/// at its end, so a new note starts out with these results.
		/// </summary>
		protected override void AddCustomRules()
		{

			BusinessRules.AddRule(new CheckMinimumDateRule(WishDeliveryDateProperty));
			BusinessRules.AddRule(new NotEmptyGuidRule(NumberRangeIdProperty, "PleaseSelectANumberRange"));
		}

		/// <summary>
		/// Validates WishDeliveryDate against the target's DateInsertMinimum. The minimum lives on
		/// the object rather than in the rule, so the rule needs a Lieferschein target.
		/// </summary>
		private class CheckMinimumDateRule : BusinessRule
		{
			public CheckMinimumDateRule(IPropertyInfo primaryProperty)
				: base(primaryProperty)
			{
				// Declaring the primary property as its only input means the rule gets that
				// property's value in its context. It also means the rule reruns when the wish
				// date changes; changing DateInsertMinimum alone does not trigger it.
				InputProperties = new List<IPropertyInfo>() { PrimaryProperty };
			}

			/// <summary>
			/// The rule adds no result when the target is not a Lieferschein, when no minimum is
			/// configured, or when no wish date is set. For example, a wish date one day before the
			/// minimum gives an error on WishDeliveryDate, while a wish date equal to the minimum
			/// passes.
			/// </summary>
			protected override void Execute(RuleContext context)
			{
				Lieferschein target = context.Target as Lieferschein;

				if (target == null) return;

				if (!target.DateInsertMinimum.HasValue)
					return;

				if (target.WishDeliveryDate.HasValue && target.WishDeliveryDate < target.DateInsertMinimum.Value)
				{
					// The message comes from the translator service registered in the
					// business-rules context. The minimum date is formatted with the short date
					// pattern "d" of the current culture and placed into
					// MinimumDeliveryNoteDate_0.
					var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
					var translation = translator.GetLanguageStringFormat("MinimumDeliveryNoteDate_0", target.DateInsertMinimum.Value.ToString("d"));

					context.AddErrorResult(PrimaryProperty, translation);
				}
			}
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Prepares the detail query and binds the criteria's primary id as the delivery-note id.
		/// FetchObject and FetchChildren then read its result sets in order.
		/// </summary>
		protected override void PrepareFetch(SqlCommand cm, GetByIdCriteria criteria)
		{
			SQLLieferschein.GetById.PrepareSqlCommand(cm);
			cm.Parameters.AddWithValue((CSLA_Lieferschein_GetDetailsByIdParameter.LieferscheinId.CreateParamString()), criteria.PrimaryId);
		}

		/// <summary>
		/// Reads the first result row by fixed column ordinals 0 to 71. The query's column order
		/// must match these indexes exactly, and adding a column means appending an ordinal here.
		/// Everything runs under BypassPropertyChecks, so authorization and rule checks are not
		/// triggered while loading.
		/// </summary>
		protected override void FetchObject(Csla.Data.SafeDataReader dr)
		{
			using (BypassPropertyChecks)
			{
				// Column 0 is the delivery-note id. The reference types in columns 2 and 4 are
				// read as integers and loaded into PrimaryReferenceType properties.
				PrimaryId = dr.GetInt64(0);
				LoadProperty(DispatchTargetIdProperty, dr.GetInt64(1));
				LoadProperty(DispatchPrimaryReferenceTypeProperty, dr.GetInt32(2));
				LoadProperty(PostTargetIdProperty, dr.GetInt64(3));
				LoadProperty(PostPrimaryReferenceTypeProperty, dr.GetInt32(4));
				LoadProperty(AgentFirstNameProperty, dr.GetString(5));
				LoadProperty(AgentIdProperty, dr.GetInt64(6));
				// Languages are stored as codes and turned into Language objects through
				// Language.GetLanguage. PrepareInsert writes them back as VarChar(15) values.
				LoadProperty(AgentLanguageIdProperty, Language.GetLanguage(dr.GetString(7)));
				LoadProperty(AgentLastNameProperty, dr.GetString(8));
				LoadProperty(BuyingPriceProperty, dr.GetDecimal(9));
				LoadProperty(CreatorFirstNameProperty, dr.GetString(10));
				LoadProperty(CreatorIdProperty, dr.GetInt64(11));
				LoadProperty(CreatorLastNameProperty, dr.GetString(12));
				LoadProperty(CustomerCreditTotalProperty, dr.GetDecimal(13));
				LoadProperty(CustomerDBCurrencyCopyIdProperty, dr.GetInt64(14));
				LoadProperty(CustomerIdProperty, dr.GetInt64(15));
				LoadProperty(CustomerLanguageIdProperty, Language.GetLanguage(dr.GetString(16)));
				LoadProperty(CustomerNameProperty, dr.GetString(17));
				LoadProperty(CustomerNameAffexProperty, dr.GetString(18));
				LoadProperty(CustomerWarningProperty, dr.GetString(19));
				LoadProperty(CustomerNoticeProperty, dr.GetString(20));
				LoadProperty(CustomerTextProperty, dr.GetString(21));
				LoadProperty(DateInsertProperty, dr.GetSmartDate(22));
				LoadProperty(DebitorNumberProperty, dr.GetInt64(23));
				LoadProperty(DeliveryTermDescriptionProperty, dr.GetString(24));
				LoadProperty(DeliveryTermIdProperty, (long?)dr.GetValue(25));
				LoadProperty(DeliveryTermShowProperty, dr.GetString(26));
				LoadProperty(DiscountTypeProperty, dr.GetBoolean(27));
				LoadProperty(DiscountValueProperty, dr.GetDecimal(28));
				LoadProperty(DispatchTypeDescriptionProperty, dr.GetString(29));
				LoadProperty(DispatchTypeIdProperty, (long?)dr.GetValue(30));
				LoadProperty(DispatchTypeShowProperty, dr.GetString(31));
				LoadProperty(DispatchTypeUpdateTimeProperty, dr.GetSmartDate(32, true));
				LoadProperty(FaxContactDetailIdProperty, dr.GetInt64(33));
				LoadProperty(FaxValueProperty, dr.GetString(34));
				LoadProperty(FooterTextProperty, dr.GetString(35));
				LoadProperty(HasBeenPrintedProperty, dr.GetBoolean(36));
				LoadProperty(HeaderTextProperty, dr.GetString(37));
				LoadProperty(HomePageContactDetailIdProperty, dr.GetInt64(38));
				LoadProperty(HomePageValueProperty, dr.GetString(39));
				LoadProperty(IndentIdProperty, dr.GetInt64(40));
				LoadProperty(InvoiceIdProperty, dr.GetInt64(41));
				LoadProperty(IsCanceledProperty, dr.GetBoolean(42));
				LoadProperty(IsClosedProperty, dr.GetBoolean(43));
				LoadProperty(LieferscheinNumberProperty, dr.GetInt64(44));
				LoadProperty(LieferscheinNumberPrefixProperty, dr.GetString(45));
				LoadProperty(LieferscheinNumberSuffixProperty, dr.GetString(46));
				LoadProperty(LieferscheinSuccessorProperty, dr.GetBoolean(47));
				LoadProperty(MobilContactDetailIdProperty, dr.GetInt64(48));
				LoadProperty(MobilValueProperty, dr.GetString(49));
				LoadProperty(WarningProperty,	dr.GetString(50));
				LoadProperty(NoticeProperty, dr.GetString(51));
				LoadProperty(OwnTextProperty, dr.GetString(52));
				LoadProperty(PackingListIdProperty, dr.GetInt64(53));
				LoadProperty(PhoneContactDetailIdProperty, dr.GetInt64(54));
				LoadProperty(PhoneValueProperty, dr.GetString(55));
				LoadProperty(SellingPriceProperty, dr.GetDecimal(56));
				LoadProperty(SkypeContactDetailIdProperty, dr.GetInt64(57));
				LoadProperty(SkypeValueProperty, dr.GetString(58));
				LoadProperty(StorageLocationIdProperty, dr.GetInt32(59));
				// The row version column is copied as raw bytes. PrepareUpdate later sends these
				// bytes back as its concurrency check.
				timestamp = (Byte[])dr[60];
				LoadProperty(WishDeliveryDateProperty, dr.GetPODate(61));
				LoadProperty(ColliProperty, dr.GetString(62));
				LoadProperty(TotalWeightProperty, dr.GetString(63));
				LoadProperty(TrackingNumberProperty, dr.GetString(64));
				LoadProperty(SaleTaxFreeProperty, dr.GetBoolean(65));
				LoadProperty(ExportDateProperty, dr.GetSmartDate(66));

				// The last five values go through the public setters instead of LoadProperty. They
				// are still inside the bypass block, so they load without property checks.
				CustomerTaxId = dr.GetString(67);
				JobReference = dr.GetString(68);
				DeliveryNotice = dr.GetString(69);
				ContactNotice = dr.GetString(70);
				NumberRangeId = dr.GetGuid(71);
			}
		}

		/// <summary>
		/// Walks the remaining result sets in a fixed order: positions, one set that is skipped,
		/// betterments, address and packages. Each NextResult call must stay in step with the
		/// query, or every later reader gets the wrong set.
		/// </summary>
		protected override void FetchChildren(Csla.Data.SafeDataReader dr)
		{
			dr.NextResult();
			this.lieferscheinPositions = LieferscheinPositionList.GetList(dr);
			// Root ids are linked right after the positions load, before betterments are attached,
			// because CreateRootIds only needs the positions' indent ids.
			CreateRootIds();

			// This result set is moved past without being read.
			dr.NextResult();

			//Betterments Dr3
			dr.NextResult();
			// Each betterment is attached to the loaded position whose id matches its
			// ParentPositionId. A betterment with no matching position is dropped from the object.
			var betterments = LieferscheinBettermentList.GetList(dr);
			betterments.CustomerId = CustomerId;
			foreach (var betterment in betterments)
			{
				var position = this.LieferscheinPositions.GetItem(betterment.ParentPositionId);
				if (position != null)
					position.LieferscheinListBetterments.Add(betterment);
			}

			//Addresses Dr 4
			dr.NextResult();
			// Replaces any lazily created address with the one read from the current result set.
			LoadProperty(AddressProperty, Library.Models.Common.OrderDeliveryNoteAddress.FetchObject(dr));

			dr.NextResult();
			// Loads the package collection, which UpdateChildren trims and saves later.
			LoadProperty(PackageListProperty, Library.Models.StockManagement.DeliveryPackageCollection.FetchList(dr));
		}

		/// <summary>
		/// Sets each position's RootId to the primary id of the position at the top of its indent
		/// base chain. For example, with indent positions 100 (no base), 101 (base 100) and 102
		/// (base 101), positions 101 and 102 both get the PrimaryId of the note position for indent
		/// position 100. The top position itself keeps its RootId.
		/// </summary>
		public void CreateRootIds()
		{
			//create list for helping the recursion
			Dictionary<long, long?> baseIds = new Dictionary<long, long?>();
			foreach (LieferscheinPosition item in LieferscheinPositions)
			{
				// When several positions share an indent position id, only the first one's base is
				// recorded. A base of 0 and a missing base both count as no base.
				if (!baseIds.ContainsKey(item.IndentPositionId))
					baseIds.Add(item.IndentPositionId, (item.IndentPositionBaseId != 0 && item.IndentPositionBaseId.HasValue) ? item.IndentPositionBaseId : null);
			}

			//create a list with the basic roodids
			var rootidlist = new Dictionary<long, long?>();
			// For each recorded id, looks up the top of its chain. An id with no base maps to
			// null. So does an id whose base is not among this note's positions, because GetRootId
			// returns null when it cannot find a key.
			foreach (var line in baseIds)
			{
				var parentid = line.Value;

				if (parentid != null)
				{
					rootidlist.Add(line.Key, GetRootId(baseIds, parentid.Value));
				}
				else
				{
					rootidlist.Add(line.Key, parentid);
				}
			}

			//set the id
			foreach (var position in LieferscheinPositions)
			{
				// Positions whose chain result is null keep their current RootId. Otherwise the
				// root indent id is looked up among this note's positions, and that position's
				// PrimaryId is stored.
				if (rootidlist.ContainsKey(position.IndentPositionId))
				{
					var parentid = rootidlist[position.IndentPositionId];
					if (parentid != null)
					{
						var child = lieferscheinPositions.GetItemByIndentPositionId(parentid.Value);
						position.RootId = child.PrimaryId;
					}
				}
			}
		}

		/// <summary>
		/// Walks base links upward and returns the last id that has no further base. It returns
		/// null when id is not a key of baseIds. For example, with map {1:null, 2:1, 3:2},
		/// asking for 2 goes to 1 and returns 1.
		/// </summary>
		protected static long? GetRootId(Dictionary<long, long?> baseIds, long id)
		{
			// Each step scans the whole map, so a chain of depth d over n entries costs about d
			// times n comparisons.
			foreach (var line in baseIds)
			{
				if (line.Key == id)
				{
					if (line.Value != null)
						return GetRootId(baseIds, line.Value.Value);

					return line.Key;
				}
			}

			return null;
		}

		/// <summary>
		/// Runs after a fetch. It gives every betterment the dispatch address's language as its
		/// display language, then reloads the minimum-date setting under BypassPropertyChecks, so
		/// the assignment runs without property checks.
		/// </summary>
		protected override void PostFetch()
		{
			var lang = Address.DispatchAddress.Language;
			foreach (var position in this.lieferscheinPositions)
			{
				foreach (var betterment in position.LieferscheinListBetterments)
				{
					betterment.ShowLanguage = lang;
				}
			}

			var settings = POSettings.GetSettingObject(false);
			var dt = settings.GetSettingNullableDate("Limits", "MinimumDeliveryNoteDate");
			using (BypassPropertyChecks)
			{
				DateInsertMinimum = dt;
			}
		}

		#endregion

		#region Create, Copy

		/// <summary>
		/// Loads a full note, header and children, by its primary id through the data portal.
		/// </summary>
		public static Lieferschein GetByPrimaryId(long primaryId)
		{
			return DataPortal.Fetch<Lieferschein>(new GetByIdCriteria(primaryId));
		}

		/// <summary>
		/// Finds the note that contains a given position through a command object. The command
		/// returns the note in its Result property.
		/// </summary>
		public static Lieferschein GetByLieferscheinPositionId(long lieferscheinPositionId)
		{
			var command = new LieferscheinGetByLieferscheinPositionIdCommand(lieferscheinPositionId);
			command = DataPortal.Execute<LieferscheinGetByLieferscheinPositionIdCommand>(command);
			return command.Result;
		}

		#endregion

		#region Data access

		/// <summary>
		/// Runs in a transaction scope. Before the base insert, it re-reads the packing list so
		/// that a second note for the same list, or a note for a canceled list, is rejected with
		/// the message keys below.
		/// </summary>
		[Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_Insert()
		{
			var packingList = PackingList.GetByPrimaryId(PackingListId);

			if (packingList.LieferscheinId != 0)
				throw new InvalidOperationException("LieferscheinAllreadyCreated");

			if (packingList.IsCanceled)
				throw new InvalidOperationException("PackingListCanceled");

			// Copies the current percentage from the sales tax list onto each position before
			// saving. A position whose SaleTaxId is not in the list keeps the SalePercent it
			// already had.
			var saleTaxList = SalesTaxList.GetList();

			foreach (var position in lieferscheinPositions)
			{
				decimal salePercent;

				if (saleTaxList.TryGetValue(position.SaleTaxId, out salePercent))
					position.SalePercent = salePercent;
			}

			base.DataPortal_Insert();
		}

		/// <summary>
		/// Books stock and updates the packing list only for a note tied to a packing list
		/// (PackingListId &gt; 0) while IsNew is still true.
		/// </summary>
		protected override void AfterInsert()
		{
			base.AfterInsert();

			if (PackingListId > 0 && IsNew)
				UpdatePackingListsAndChangeStockAmounts();
		}

		/// <summary>
		/// Fills the parameters of the create command from the managed properties.
		/// LieferscheinNumber, InvoiceId, HasBeenPrinted, IsCanceled, IsClosed and ExportDate are
		/// not among the insert parameters.
		/// </summary>
		protected override void PrepareInsert(SqlCommand cm)
		{
			SQLLieferschein.CreateNew.PrepareSqlCommand(cm);
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.AgentFirstName.CreateParamString(), ReadProperty(AgentFirstNameProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.AgentId.CreateParamString(), ReadProperty(AgentIdProperty));
			// Language objects are written as VarChar(15) parameters, which is the form
			// FetchObject reads back through Language.GetLanguage.
			cm.Parameters.Add(CSLA_Lieferschein_InsertParameter.AgentLanguageId.CreateParamString(), SqlType.VarChar, 15).Value = ReadProperty(AgentLanguageIdProperty);
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.AgentLastName.CreateParamString(), ReadProperty(AgentLastNameProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.BuyingPrice.CreateParamString(), ReadProperty(BuyingPriceProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.CreatorFirstName.CreateParamString(), ReadProperty(CreatorFirstNameProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.CreatorId.CreateParamString(), ReadProperty(CreatorIdProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.CreatorLastName.CreateParamString(), ReadProperty(CreatorLastNameProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.CustomerCreditTotal.CreateParamString(), ReadProperty(CustomerCreditTotalProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.CustomerDBCurrencyCopyId.CreateParamString(), ReadProperty(CustomerDBCurrencyCopyIdProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.CustomerId.CreateParamString(), ReadProperty(CustomerIdProperty));
			cm.Parameters.Add(CSLA_Lieferschein_InsertParameter.CustomerLanguageId.CreateParamString(), SqlType.VarChar, 15).Value = ReadProperty(CustomerLanguageIdProperty);
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.CustomerName.CreateParamString(), ReadProperty(CustomerNameProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.CustomerNameAffex.CreateParamString(), ReadProperty(CustomerNameAffexProperty));
			cm.Parameters.AddWithValue("CustomerWarning", ReadProperty(CustomerWarningProperty));
			cm.Parameters.AddWithValue("CustomerNotice", ReadProperty(CustomerNoticeProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.CustomerText.CreateParamString(), ReadProperty(CustomerTextProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.DebitorNumber.CreateParamString(), ReadProperty(DebitorNumberProperty));
			// A missing delivery term or dispatch type is sent as DBNull rather than 0.
			var deliveryTermId = ReadProperty(DeliveryTermIdProperty);
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.DeliveryTermId.CreateParamString(), deliveryTermId.HasValue ? (object)deliveryTermId.Value : DBNull.Value);
			// The delivery term's description and show text go to parameters named Description and
			// Show. The dispatch type has its own DispatchTypeDescription and DispatchTypeShow
			// parameters.
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.Description.CreateParamString(), ReadProperty(DeliveryTermDescriptionProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.DiscountType.CreateParamString(), ReadProperty(DiscountTypeProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.DiscountValue.CreateParamString(), ReadProperty(DiscountValueProperty));
			cm.Parameters.Add("@DispatchPrimaryReferenceType", SqlType.Int).Value = ReadProperty(DispatchPrimaryReferenceTypeProperty);
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.DispatchTargetId.CreateParamString(), ReadProperty(DispatchTargetIdProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.DispatchTypeDescription.CreateParamString(), ReadProperty(DispatchTypeDescriptionProperty));
			var dispatchTypeId = ReadProperty(DispatchTypeIdProperty);
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.DispatchTypeId.CreateParamString(), dispatchTypeId.HasValue ? (object)dispatchTypeId.Value : DBNull.Value);
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.DispatchTypeShow.CreateParamString(), ReadProperty(DispatchTypeShowProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.DispatchTypeUpdateTime.CreateParamString(), ReadProperty(DispatchTypeUpdateTimeProperty).DBValue);
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.FaxContactDetailId.CreateParamString(), ReadProperty(FaxContactDetailIdProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.FaxValue.CreateParamString(), ReadProperty(FaxValueProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.FooterText.CreateParamString(), ReadProperty(FooterTextProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.HeaderText.CreateParamString(), ReadProperty(HeaderTextProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.HomePageContactDetailId.CreateParamString(), ReadProperty(HomePageContactDetailIdProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.HomePageValue.CreateParamString(), ReadProperty(HomePageValueProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.IndentId.CreateParamString(), ReadProperty(IndentIdProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.LieferscheinNumberPrefix.CreateParamString(), ReadProperty(LieferscheinNumberPrefixProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.LieferscheinNumberSuffix.CreateParamString(), ReadProperty(LieferscheinNumberSuffixProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.LieferscheinSuccessor.CreateParamString(), ReadProperty(LieferscheinSuccessorProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.MobilContactDetailId.CreateParamString(), ReadProperty(MobilContactDetailIdProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.MobilValue.CreateParamString(), ReadProperty(MobilValueProperty));
			cm.Parameters.AddWithValue("Warning", ReadProperty(WarningProperty));
			cm.Parameters.AddWithValue("Notice", ReadProperty(NoticeProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.OwnText.CreateParamString(), ReadProperty(OwnTextProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.PackingListId.CreateParamString(), ReadProperty(PackingListIdProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.PhoneContactDetailId.CreateParamString(), ReadProperty(PhoneContactDetailIdProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.PhoneValue.CreateParamString(), ReadProperty(PhoneValueProperty));
			cm.Parameters.Add("@PostPrimaryReferenceType", SqlType.Int).Value = ReadProperty(PostPrimaryReferenceTypeProperty);
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.PostTargetId.CreateParamString(), ReadProperty(PostTargetIdProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.SellingPrice.CreateParamString(), ReadProperty(SellingPriceProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.Show.CreateParamString(), ReadProperty(DeliveryTermShowProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.SkypeContactDetailId.CreateParamString(), ReadProperty(SkypeContactDetailIdProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.SkypeValue.CreateParamString(), ReadProperty(SkypeValueProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.StorageLocationId.CreateParamString(), ReadProperty(StorageLocationIdProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.WishDeliveryDate.CreateParamString(), ReadProperty(WishDeliveryDateProperty).DBValue);
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.Colli.CreateParamString(), ReadProperty(ColliProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.TotalWeight.CreateParamString(), ReadProperty(TotalWeightProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.TrackingNumber.CreateParamString(), ReadProperty(TrackingNumberProperty));
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.SaleTaxFree.CreateParamString(), ReadProperty(SaleTaxFreeProperty));

			// These five values are read through their public getters, so the getters run inside
			// BypassPropertyChecks. Lengths 30 and 255 are set explicitly for the text parameters.
			using (BypassPropertyChecks)
			{
				cm.Parameters.Add("CustomerTaxId", SqlType.VarChar, 30).Value = CustomerTaxId;

				cm.Parameters.Add("JobReference", SqlType.VarChar, 255).Value = JobReference;

				cm.Parameters.Add("DeliveryNotice", SqlType.VarChar, 255).Value = DeliveryNotice;

				cm.Parameters.Add("ContactNotice", SqlType.VarChar, 255).Value = ContactNotice;

				cm.Parameters.Add("NumberRangeId", SqlType.UniqueIdentifier).Value = NumberRangeId;
			}

			// The new id and the new row version come back through output parameters, which
			// PostInsert reads.
			cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.NewLieferscheinId.CreateParamString(), PrimaryId).Direction = ParameterDirection.Output;
			var timestampParameter = cm.Parameters.AddWithValue(CSLA_Lieferschein_InsertParameter.NewTIMESTAMP.CreateParamString(), timestamp);
			timestampParameter.Direction = ParameterDirection.Output;
			timestampParameter.SqlType = SqlType.Timestamp;
		}

		/// <summary>
		/// Takes the generated id and row version from the command. Then it publishes a
		/// DeliveryNoteCreatedEvent carrying the new id.
		/// </summary>
		protected override void PostInsert(SqlConnection con, SqlCommand cm)
		{
			PrimaryId = (long)cm.Parameters[CSLA_Lieferschein_InsertParameter.NewLieferscheinId.CreateParamString()].Value;
			timestamp = (Byte[])cm.Parameters[CSLA_Lieferschein_InsertParameter.NewTIMESTAMP.CreateParamString()].Value;
			var serviceBusMessage = ServiceBusEventFactory.CreateEvent<DeliveryNoteCreatedEvent>();
			serviceBusMessage.PriId = PrimaryId;
			ServiceBusHelper.Publish(serviceBusMessage);
		}

		/// <summary>
		/// Wraps the update in a transaction scope and defers to the base implementation.
		/// </summary>
		[Transactional(TransactionalTypes.TransactionScope)]
		protected override void DataPortal_Update()
		{
			base.DataPortal_Update();
		}

		/// <summary>
		/// Writes only eight columns: printed, invoice, canceled, packing list, colli, weight,
		/// tracking number and wish date. Changes to any other property of a saved note are not
		/// stored by this statement.
		/// </summary>
		protected override void PrepareUpdate(SqlCommand cm)
		{
			cm.CommandType = System.Data.CommandType.Text;
			// The UPDATE matches only while the stored TIMESTAMP still equals the one this object
			// holds. The SELECT that follows reads the row's current TIMESTAMP into NewTIMESTAMP
			// in either case.
			cm.CommandText = @"
			UPDATE [Lieferschein]
			SET 
					[HasbeenPrinted] = @HasBeenPrinted,
					[InvoiceId] = @InvoiceId,
					[IsCanceled] = @IsCanceled,
					[PackingListId] = @PackingListId,
		            [Colli] = @Colli,
		            [TotalWeight] = @TotalWeight,
		            [TrackingNumber] = @TrackingNumber,
                    [WishDeliveryDate] = @WishDeliveryDate
			WHERE 
					LieferscheinId = @LieferscheinId
				AND
					[TIMESTAMP] = @TIMESTAMP


			SELECT
					@NewTIMESTAMP = [Lieferschein].[TIMESTAMP]
			FROM
					[Lieferschein]
			WHERE
					[Lieferschein].[LieferscheinId] = @LieferscheinId";

			cm.Parameters.Add("InvoiceId", SqlType.BigInt).Value = ReadProperty(InvoiceIdProperty);
			cm.Parameters.Add("IsCanceled", SqlType.Bit).Value = ReadProperty(IsCanceledProperty);
			cm.Parameters.Add("LieferscheinId", SqlType.BigInt).Value = PrimaryId;
			cm.Parameters.Add("PackingListId", SqlType.BigInt).Value = ReadProperty(PackingListIdProperty);
			// Sends the row version loaded on fetch or set by the last save. It is the value the
			// WHERE clause compares.
			cm.Parameters.Add("TIMESTAMP", SqlType.Timestamp).Value = timestamp;
			cm.Parameters.Add("HasBeenPrinted", SqlType.Bit).Value = ReadProperty(HasBeenPrintedProperty);
			cm.Parameters.Add("Colli", SqlType.NVarChar).Value = ReadProperty(ColliProperty);
			cm.Parameters.Add("TotalWeight", SqlType.NVarChar).Value = ReadProperty(TotalWeightProperty);
			cm.Parameters.Add("TrackingNumber", SqlType.NVarChar).Value = ReadProperty(TrackingNumberProperty);
			cm.Parameters.Add("WishDeliveryDate", SqlType.DateTime).Value = ReadProperty(WishDeliveryDateProperty).DBValue;
			cm.Parameters.Add("NewTIMESTAMP", SqlType.Timestamp).Direction = ParameterDirection.Output;
		}

		/// <summary>
		/// Keeps the row version returned by the update for the next save. Then it publishes a
		/// DeliveryNoteUpdatedEvent carrying the note's id.
		/// </summary>
		protected override void PostUpdate(SqlCommand cm)
		{
			this.timestamp = (Byte[])cm.Parameters["NewTIMESTAMP"].Value;

			var serviceBusMessage = ServiceBusEventFactory.CreateEvent<DeliveryNoteUpdatedEvent>();
			serviceBusMessage.PriId = PrimaryId;
			ServiceBusHelper.Publish(serviceBusMessage);
		}

		/// <summary>
		/// Saves the positions on the same connection with this note as parent. Empty packages are
		/// removed before the field manager saves the managed children, which include the package
		/// list and the address.
		/// </summary>
		protected override void UpdateChildren(SqlConnection cn)
		{
			this.lieferscheinPositions.Update(cn, this);
			PackageList.RemoveEmptyPackages();
			FieldManager.UpdateChildren(this);
		}

		/// <summary>
		/// Applies the delivery to stock and to the indent manager figures, position by position,
		/// then closes the packing list and links it to this note. When the company right is
		/// granted, it also raises production-article quantities on the indent to the delivered
		/// amounts.
		/// </summary>
		private void UpdatePackingListsAndChangeStockAmounts()
		{
			var pl = PackingList.GetByPrimaryId(PackingListId);
			// The indent search entry supplies IndentNumberFull, which goes with each stock
			// booking.
			var indentsearch = IndentSearchResultItem.GetByIndentId(pl.IndentId);
			foreach (var packingListPosition in pl.PackingListPositions)
			{
				foreach (var storageArea in packingListPosition.StorageAreaList)
				{
					// Storage areas with a zero assigned amount are skipped. Every other area gets
					// a booking of the negated assigned value under the Lieferschein reference and
					// this note's id. For example, 5 assigned becomes a change of -5.
					if (storageArea.AssignedValue.Amount != 0)
						StockChangingCommand.Execute(pl.StorageLocationId, storageArea.StorageAreaId, storageArea.LinkArticlecolorSizeId,
							PrimaryReferenceType.Lieferschein, PrimaryId, indentsearch.IndentNumberFull, storageArea.AssignedValue * -1, packingListPosition.HandleLacs);
				}

				var indentPositionManagerItem = IndentManagerPositionDataItem.GetByIndentPositionId(packingListPosition.IndentPositionId);

				// An OrderId of 0 means the packing list is not tied to an order. In that case the
				// delivered quantity moves from deliverable to delivered, and the reservation
				// drops only when the manager item has no betterments. For example, 10 delivered
				// takes deliverable from 30 to 20 and delivered from 5 to 15.
				if (pl.OrderId == 0)
				{
					indentPositionManagerItem.CustomerQuantityDeliverable -= packingListPosition.DeliveryQuantity;
					indentPositionManagerItem.CustomerQuantityDelivered += packingListPosition.DeliveryQuantity;

					if (indentPositionManagerItem.ManagerBetterments.Count == 0)
					{
						indentPositionManagerItem.ArticleQuantityReservated -= packingListPosition.DeliveryQuantity;
					}
				}
				else
				{
					// For an order-based packing list, the reservation drops only when the packing
					// list position has no betterments. The betterment figure below is handled
					// separately.
					if (packingListPosition.PackingListBetterments.Count == 0)
					{
						indentPositionManagerItem.ArticleQuantityReservated -=
							packingListPosition.DeliveryQuantity;
					}

					var order = POSwitchBase<Order>.GetByPrimaryId(pl.OrderId);
					var orderPos = order.OrderPositions.GetItemByIndentPositionId(packingListPosition.IndentPositionId);
					// The betterment data is found through the first reservation of the order
					// position that matches this indent position.
					var bettermentData =
						indentPositionManagerItem.ManagerBetterments.GetByDataId(orderPos.OrderPositionReservations[0].IndentManagerBettermentDataId.Value);
					// The not-delivered betterment quantity shrinks by the delivery scaled by the
					// ratio. For example, 10 delivered with a ratio of 2 lowers it by 20.
					bettermentData.BettermentQuantityNotDelivered -= packingListPosition.DeliveryQuantity * bettermentData.RatioToPosition;
				}


				// When more was removed than delivered, or less, the gap changes the deliverable
				// quantity and the correction, and also the reservation when there are no
				// betterments. For example, removal 12 and delivery 10 give a difference of 2, so
				// each figure drops by 2.
				if (packingListPosition.RemovalQuantity != packingListPosition.DeliveryQuantity)
				{
					var difference = packingListPosition.RemovalQuantity -
					                 packingListPosition.DeliveryQuantity;

					indentPositionManagerItem.CustomerQuantityDeliverable -= difference;

					indentPositionManagerItem.IndentQuantityCorrection -= difference;

					if (packingListPosition.PackingListBetterments.Count == 0)
					{
						indentPositionManagerItem.ArticleQuantityReservated -= difference;
					}
				}

				// Each manager item is saved inside the loop, once per packing list position.
				indentPositionManagerItem.Save();
			}

			// The indent state is recalculated only after all positions are booked. The packing
			// list is then marked for closing, given this note's id and saved. That id is what
			// DataPortal_Insert and both create methods check to refuse a second note.
			IndentStateCalculator.UpdateIndentState(pl.IndentId);
            pl.MarkForClosing();
            pl.LieferscheinId = PrimaryId;
            pl.Save();

            // The production check runs only with the CheckDeliverOnPackingList company right, and
            // only if at least one packing list position is a production article.
            if (PromotionalOfficePrincipalBase.User.CompanyRights.CanUse(CompanyRight.CheckDeliverOnPackingList))
            {
                var hasProductionPart = false;
                foreach(var position in pl.PackingListPositions)
                {
                    if (!position.IsProductionArticle)
                        continue;

                    hasProductionPart = true;
                    break;
                }

                if (hasProductionPart)
                {
                    var indent = Indent.GetByPrimaryId(pl.IndentId);
                    bool indentChanged = false;

                    foreach (var position in indent.IndentPositions)
                    {
                        if (!position.IsProductionArticle)
                            continue;

                        // A production position whose delivered amount exceeds its quantity gets
                        // its quantity raised to that amount. For example, quantity 100 with 105
                        // delivered becomes 105. The indent is saved only when at least one
                        // position changed.
                        if (position.DeliveredAmount > position.Quantity)
                        {
                            position.Quantity = position.DeliveredAmount;
                            indentChanged = true;
                        }
                    }

                    if (indentChanged)
                        indent.Save();
                }
            }
		}
		#endregion

		#region Factory Methods

		/// <summary>
		/// Creates a new note from a stored packing list. A data portal failure is rethrown as its
		/// inner business exception, so callers see, for example, the LieferscheinAllreadyCreated
		/// error directly.
		/// </summary>
		public static Lieferschein CreateFromPackingList(long packingListId, Library.Models.IndentManagement.Indent indent = null)
		{
			try
			{
				return DataPortal.Create<Lieferschein>(new CreatePackingListCriteria(packingListId, indent));
			}
			catch (DataPortalException ex)
			{
				throw ex.BusinessException;
			}
		}

		/// <summary>
		/// Criteria for the packing-list create. The optional indent lets a caller that already
		/// holds the indent pass it in; when it is null, DataPortal_Create loads the indent itself.
		/// </summary>
		[Serializable]
		public class CreatePackingListCriteria
		{
		    private readonly long packingListId;

            public Library.Models.IndentManagement.Indent Indent { get; private set; }

            private CreatePackingListCriteria()
            {
            }

            public CreatePackingListCriteria(long packingListId, Library.Models.IndentManagement.Indent indent = null)
			{
				Indent = indent;
				this.packingListId = packingListId;
			}

		    public long PackingListId => packingListId;
		}

		/// <summary>
		/// Builds a new note from a stored packing list: defaults and the minimum date, the same
		/// two guard checks as the insert, addresses, header data copied from the indent,
		/// positions, expenses, then root ids and a rules check. Dates start at today, and the
		/// creator comes from the current user.
		/// </summary>
		private void DataPortal_Create(CreatePackingListCriteria criteria)
		{
			LoadProperty(CreatorFirstNameProperty, PromotionalOfficePrincipalBase.User.FirstName);
			LoadProperty(CreatorLastNameProperty, PromotionalOfficePrincipalBase.User.LastName);
			LoadProperty(DateInsertProperty, DateTime.Today);
			LoadProperty(WishDeliveryDateProperty, DateTime.Today);
			LoadProperty(DispatchTypeUpdateTimeProperty, DateTime.Today);
			var settings = POSettings.GetSettingObject(false);
			var dt = settings.GetSettingNullableDate("Limits", "MinimumDeliveryNoteDate");
			DateInsertMinimum = dt;

			var result = this;
			var packingList = PackingList.GetByPrimaryId(criteria.PackingListId);

			if (packingList.LieferscheinId != 0)
				throw new InvalidOperationException("LieferscheinAllreadyCreated");

			if (packingList.IsCanceled)
				throw new InvalidOperationException("PackingListCanceled");

			// Uses the indent from the criteria when one was given, otherwise loads the packing
			// list's indent.
			var indent = criteria.Indent ?? Indent.GetByPrimaryId(packingList.IndentId);

			// For an order-based packing list, the dispatch address is the main dispatch address
			// of the order's supplier (order.TargetId). The post address is chosen from the first
			// order position's first reservation, with the storage location as fallback.
			if (packingList.OrderId != 0)
			{
				var order = POSwitchBase<Order>.GetByPrimaryId(packingList.OrderId);
				var supplier = Supplier.GetSupplier(order.TargetId);
				result.Address.DispatchAddress.SetContent(supplier.GetMainAddress(AddressType.DispatchAddress));
				result.DispatchPrimaryReferenceType = PrimaryReferenceType.Supplier;
				result.DispatchTargetId = order.TargetId;

				// Only the first order position and its first betterment decide which of the two
				// branches below runs.
				var orderPosition = order.OrderPositions[0];

				Library.Models.PersonManagement.Address addressShouldBeUsed = null;

				// When the first betterment is not an existing one, a direct-dispatch indent
				// position sends the note to its supplier's main dispatch address. The company
				// names come from that supplier, and the post language is the supplier's language.
				if (orderPosition.OrderBetterments[0].IsExisting == false)
				{
					var indentposition = indent.IndentPositions.GetItem(orderPosition.OrderPositionReservations[0].IndentPositionId);

					if (indentposition != null && indentposition.DirectDispatch)
					{
						Supplier other;

						// Reuses the supplier already loaded when it is the same one as the
						// order's, which avoids a second fetch.
						if (indentposition.SupplierId == order.TargetId)
						{
							other = supplier;
						}
						else
						{
							other = Supplier.GetSupplier(indentposition.SupplierId);
						}

						addressShouldBeUsed = other.GetMainAddress(AddressType.DispatchAddress);
						addressShouldBeUsed.CompanyName = other.Name;
						addressShouldBeUsed.CompanyNameAffex = other.NameAffex;

						result.PostPrimaryReferenceType = PrimaryReferenceType.Supplier;
						result.PostTargetId = indentposition.SupplierId;
						result.Address.PostAddress.Language = other.LanguageId;
					}
				}
				else
				{
					OrderBetterment item = null;

					// The loop runs from last to first and overwrites item on every match, so item
					// ends up as the first existing betterment in list order. When none exists, it
					// stays null.
					for (int i = orderPosition.OrderBetterments.Count - 1; i >= 0; i--)
					{
						var betterment = orderPosition.OrderBetterments[i];

						if (betterment.IsExisting)
							item = betterment;
					}

					var indentPosition = indent.IndentPositions.GetItem(orderPosition.OrderPositionReservations[0].IndentPositionId);

					if (indentPosition != null && item != null)
					{
						// The indent betterment is matched by article color size, betterment
						// position and details ids. Its DirectDispatch flag decides whether its
						// supplier receives the note.
						var indentBetterment = indentPosition.IndentBetterments.GetItem(item.LinkArticleColorSizeId, item.BettermentPositionId, item.BettermentDetailsId);

						if (indentBetterment.DirectDispatch)
						{
							Supplier other;

							if (indentBetterment.SupplierId == order.TargetId)
							{
								other = supplier;
							}
							else
							{
								other = Supplier.GetSupplier(indentBetterment.SupplierId);
							}

							addressShouldBeUsed = other.GetMainAddress(AddressType.DispatchAddress);
							addressShouldBeUsed.CompanyName = other.Name;
							addressShouldBeUsed.CompanyNameAffex = other.NameAffex;

							result.PostPrimaryReferenceType = PrimaryReferenceType.Supplier;
							result.PostTargetId = indentBetterment.SupplierId;
							result.Address.PostAddress.Language = other.LanguageId;
						}
					}
				}

				// With no direct-dispatch supplier found, the post address is the first address of
				// the packing list's storage location, the post reference is that location, and
				// the language is the current user's.
				if (addressShouldBeUsed == null)
				{
					var storageLocationAddresses = AddressList.GetByOwner(PrimaryReferenceType.StorageLocation, packingList.StorageLocationId);
					var storageLocationAddress = storageLocationAddresses[0];
					addressShouldBeUsed = storageLocationAddress;
					// The company name is looked up with the order's StorageLocationId, while the
					// address itself came from the packing list's StorageLocationId.
					var selectionItem = StorageLocationSelectionList.GetList().GetItem(order.StorageLocationId);

					if (selectionItem != null)
					{
						addressShouldBeUsed.CompanyName = selectionItem.StorageLocationName;
					}

					result.PostPrimaryReferenceType = PrimaryReferenceType.StorageLocation;
					result.PostTargetId = packingList.StorageLocationId;
					result.Address.PostAddress.Language = PromotionalOfficePrincipalBase.User.Language;
				}

				result.Address.PostAddress.SetContent(addressShouldBeUsed);
			}
			else
			{


				// Without an order, the note is dispatched to the customer through the indent's
				// tender dispatch address. The post address depends only on the first packing list
				// position.
				result.Address.DispatchAddress.SetContent(indent.TenderIndentAddress.DispatchAddress);
				result.DispatchPrimaryReferenceType = PrimaryReferenceType.Customer;
				result.DispatchTargetId = indent.CustomerId;

				// With no betterments on the first position, its DirectDispatch flag chooses
				// between the storage location address and its supplier's main post address.
				if (packingList.PackingListPositions[0].PackingListBetterments.Count == 0)
				{
					if (packingList.PackingListPositions[0].DirectDispatch == false)
					{
						var storageLocationAddresses = AddressList.GetByOwner(PrimaryReferenceType.StorageLocation, packingList.StorageLocationId);
						var storageLocationAddress = storageLocationAddresses[0];
						result.Address.PostAddress.SetContent(storageLocationAddress);
						var storageLocationSelectionItem = StorageLocationSelectionList.GetList().GetItem(packingList.StorageLocationId);

						if (storageLocationSelectionItem != null)
						{
							result.Address.PostAddress.CompanyName = storageLocationSelectionItem.StorageLocationName;
						}
						result.PostPrimaryReferenceType = PrimaryReferenceType.StorageLocation;
						result.PostTargetId = packingList.StorageLocationId;
					}
					else
					{
						var supplier = Supplier.GetSupplier(packingList.PackingListPositions[0].SupplierId);
						result.Address.PostAddress.SetContent(supplier.GetMainAddress(AddressType.PostAddress));
						result.PostPrimaryReferenceType = PrimaryReferenceType.Supplier;
						result.PostTargetId = packingList.PackingListPositions[0].SupplierId;
					}
				}
				else
				{
					// With betterments, the last betterment of the first position decides, in the
					// same way: storage location when it is not direct dispatch, otherwise its
					// supplier's main post address.
					var betterment = packingList.PackingListPositions[0].PackingListBetterments[packingList.PackingListPositions[0].PackingListBetterments.Count - 1];

					if (betterment.DirectDispatch == false)
					{
						var storageLocationAddresses = AddressList.GetByOwner(PrimaryReferenceType.StorageLocation, packingList.StorageLocationId);
						var storageLocationAddress = storageLocationAddresses[0];
						result.Address.PostAddress.SetContent(storageLocationAddress);
						var storageLocationSelectionItem = StorageLocationSelectionList.GetList().GetItem(packingList.StorageLocationId);

						if (storageLocationSelectionItem != null)
						{
							result.Address.PostAddress.CompanyName = storageLocationSelectionItem.StorageLocationName;
						}
						result.PostPrimaryReferenceType = PrimaryReferenceType.StorageLocation;
						result.PostTargetId = packingList.StorageLocationId;
					}
					else
					{
						var supplier = Supplier.GetSupplier(betterment.SupplierId);
						result.Address.PostAddress.SetContent(supplier.GetMainAddress(AddressType.PostAddress));
						result.PostPrimaryReferenceType = PrimaryReferenceType.Supplier;
						result.PostTargetId = betterment.SupplierId;
					}
				}


			}

			// Header, customer, agent, delivery term, contact, language, dispatch type and text
			// fields are copied from the indent through the public setters. The creator fields are
			// set again from the current user, which also fills CreatorId.
			result.IndentId = indent.IndentId;
			result.Notice = indent.Notice;
			result.Warning = indent.Warning;
			result.HeaderText = indent.HeaderText;
			result.FooterText = indent.FooterText;
			result.CustomerText = indent.CustomerText;
			result.OwnText = indent.OwnText;
			result.StorageLocationId = indent.StorageLocationId;
			result.CustomerTaxId = indent.CustomerTaxId;
			result.CustomerId = indent.CustomerId;
			result.CustomerName = indent.CustomerName;
			result.CustomerNameAffex = indent.CustomerNameAffex;
			result.CustomerCreditTotal = indent.CustomerCreditTotal;
			result.CustomerNotice = indent.CustomerNotice;
			result.CustomerWarning = indent.CustomerWarning;
			result.CustomerDBCurrencyCopyId = indent.CustomerCurrencyId;
			result.DebitorNumber = indent.DebitorNumber;
			result.CreatorId = PromotionalOfficePrincipalBase.User.Id;
			result.CreatorLastName = PromotionalOfficePrincipalBase.User.LastName;
			result.CreatorFirstName = PromotionalOfficePrincipalBase.User.FirstName;
			result.AgentId = indent.AgentId;
			result.AgentFirstName = indent.AgentFirstName;
			result.AgentLastName = indent.AgentLastName;
			result.DeliveryTermId = indent.DeliveryTermId;
			result.DeliveryTermShow = indent.DeliveryTermShow;
			result.DeliveryTermDescription = indent.DeliveryTermDescription;
			result.PhoneContactDetailId = indent.PhoneContactDetailId;
			result.PhoneValue = indent.PhoneValue;
			result.FaxContactDetailId = indent.FaxContactDetailId;
			result.FaxValue = indent.FaxValue;
			result.MobilContactDetailId = indent.MobilContactDetailId;
			result.MobilValue = indent.MobilValue;
			result.SkypeContactDetailId = indent.SkypeContactDetailId;
			result.SkypeValue = indent.SkypeValue;
			result.HomePageContactDetailId = indent.HomePageContactDetailId;
			result.HomePageValue = indent.HomePageValue;
			result.CustomerLanguageId = indent.CustomerLanguageId;
			result.AgentLanguageId = indent.AgentLanguageId;
			result.DispatchTypeId = indent.DispatchTypeId;
			result.DispatchTypeShow = indent.DispatchTypeShow;
			result.DispatchTypeDescription = indent.DispatchTypeDescription;

			result.SaleTaxFree = indent.SaleTaxFree;

			result.JobReference = indent.JobReference;

			result.DeliveryNotice = indent.DeliveryNotice;

			result.ContactNotice = indent.ContactNotice;

			result.NumberRangeId = indent.NumberRangeId;

			// LoadProperty sets the packing list id without running property checks. AfterInsert
			// depends on this id being above 0.
			LoadProperty(PackingListIdProperty, packingList.PrimaryId);

			foreach (var packingListPosition in packingList.PackingListPositions)
			{
				// Positions with a delivery quantity of 0 are left off the note.
				if (packingListPosition.DeliveryQuantity.Amount == 0)
					continue;

				var inpos = indent.IndentPositions.GetIndentPosition(packingListPosition.IndentPositionId);

				var liefpos = result.lieferscheinPositions.AddNew();
				liefpos.CopyContent(inpos, liefpos);
				liefpos.HandleLacs = packingListPosition.HandleLacs;
				// The base id comes from the packing list position; CreateRootIds at the end turns
				// it into RootId links.
				liefpos.IndentPositionBaseId = packingListPosition.IndentPositionBaseId;
				liefpos.Quantity = packingListPosition.DeliveryQuantity;

				foreach (var betterment in packingListPosition.PackingListBetterments)
				{
					var inbetterment = inpos.IndentBetterments.GetItem(betterment.LinkArticleColorSizeId, betterment.BettermentPositionId, betterment.BettermentDetailsId);

					var liefbetterment = liefpos.LieferscheinListBetterments.AddNew();
					liefbetterment.CopyContent(inbetterment, liefbetterment);
					// Every copied betterment takes the position's delivery quantity through
					// SetQuantity.
					liefbetterment.SetQuantity(packingListPosition.DeliveryQuantity);
				}
			}

			// Packing list expenses with a non-zero quantity become extra positions copied from
			// their indent position. Their base id is the indent position's RootId.
			foreach (var expensePackingListItem in packingList.PackingListExpenseList)
			{
				if (expensePackingListItem.Quantity.Amount == 0)
					continue;

				var inpos = indent.IndentPositions.GetIndentPosition(expensePackingListItem.IndentPositionId);

				var pos = LieferscheinPosition.NewObject();
				pos.CopyContent(inpos, pos);

				pos.IndentPositionBaseId = inpos.RootId;

				pos.Quantity = expensePackingListItem.Quantity;
				var currentIndex = 0;

				// Finds the highest index above 0 whose SortNumber is lower than the new one, and
				// inserts right after it. For example, with sort numbers 10, 20, 30 and a new 25,
				// the index found is 1, giving 10, 20, 25, 30. If no position qualifies, the new
				// one goes in at index 1.
				for (var j = 0; j < result.lieferscheinPositions.Count; j++)
				{
					var currentPosition = result.lieferscheinPositions[j];

					if (currentPosition.SortNumber < pos.SortNumber && j > currentIndex)
						currentIndex = j;
				}
				result.lieferscheinPositions.Insert(currentIndex + 1, pos);
			}

			// Offers the indent's expense positions as candidates when the setting allows it. They
			// are only added to the note later, through InsertExpensesFromPossibleExpensesList.
			AddPossibleExpenses(result, indent);

			// Prices and discount start at zero on every new note.
			result.BuyingPrice = 0;
			result.SellingPrice = 0;
			result.DiscountValue = 0;
			result.DiscountType = false;

			// Links root ids after every position, expenses included, is in the list. CheckRules
			// then evaluates the minimum-date and number-range rules on the finished object.
			result.CreateRootIds();

			result.CheckRules();
		}

		/// <summary>
		/// Does nothing unless IndentSettings/CanAddExpensesToDeliveryNote is true. Then each
		/// indent position flagged IsExpense is offered as a candidate.
		/// </summary>
		private void AddPossibleExpenses(Lieferschein result, Library.Models.IndentManagement.Indent indent)
		{
			var settings = POSettings.GetSettingObject(false);
			var canAddExpenses = settings.GetSettingBool("IndentSettings", "CanAddExpensesToDeliveryNote");
			if (!canAddExpenses)
				return;

			foreach (var indentPosition in indent.IndentPositions)
			{
				if (!indentPosition.IsExpense)
					continue;

				AddPossibleExpenseItem(result, indentPosition);
			}
		}

		/// <summary>
		/// Builds a candidate for the part of an expense not yet used. For example, quantity 10
		/// with 4 used gives a position of 6, a maximum of 6 and a preset quantity of 6. Nothing is
		/// added when the remainder is 0, and the method returns null in that case.
		/// </summary>
		private static DeliveryNotePossibleExpenseItem AddPossibleExpenseItem(Lieferschein packingList, Library.Models.IndentManagement.IndentPosition indentPosition)
		{
			var remainingQuantity = indentPosition.Quantity - indentPosition.ExpenseQuantityUsed;

			if (remainingQuantity.Amount == 0)
				return null;

			var position = LieferscheinPosition.NewObject();
			// AddedOnDeliveryNote is set before CopyContent runs, and the quantity is overwritten
			// afterwards with the remainder.
			position.AddedOnDeliveryNote = true;
			position.CopyContent(indentPosition, position);
			position.Quantity = remainingQuantity;

			var item = DeliveryNotePossibleExpenseItem.Create();
			item.Position = position;
			item.MaximumQuantity = remainingQuantity;
			item.Quantity = remainingQuantity;

			packingList.PossibleDeliveryNoteExpenseList.Add(item);
			return item;
		}

		/// <summary>
		/// Exposes the candidate list so a caller can set quantities and AddNow before calling
		/// InsertExpensesFromPossibleExpensesList.
		/// </summary>
		public DeliveryNotePossibleExpenseList PossibleDeliveryNoteExpenseList
		{
			get { return _possibleDeliveryNoteExpenseList; }
		}

		/// <summary>
		/// Criteria carrying a packing list object that the caller already has. The preview create
		/// uses it directly instead of loading the list by id.
		/// </summary>
		[Serializable]
		public class PackingListCriteriaWithPreview
		{
			private readonly PackingList packingList;
			private PackingListCriteriaWithPreview() { }
			public PackingListCriteriaWithPreview(PackingList packingList)
			{

				this.packingList = packingList;
			}

			public PackingList PackingList
			{
				get { return packingList; }
			}
		}

		/// <summary>
		/// Preview create. It uses the given packing list as it is and copies the same header data
		/// from the indent. It includes every position, even those with a delivery of 0, sets no
		/// IndentPositionBaseId, and picks no addresses. It also adds no expenses, does not link
		/// root ids and does not run CheckRules.
		/// </summary>
		private void DataPortal_Create(PackingListCriteriaWithPreview criteria)
		{
			LoadProperty(CreatorFirstNameProperty, PromotionalOfficePrincipalBase.User.FirstName);
			LoadProperty(CreatorLastNameProperty, PromotionalOfficePrincipalBase.User.LastName);
			LoadProperty(DateInsertProperty, DateTime.Today);
			LoadProperty(WishDeliveryDateProperty, DateTime.Today);
			LoadProperty(DispatchTypeUpdateTimeProperty, DateTime.Today);
			var settings = POSettings.GetSettingObject(false);
			var dt = settings.GetSettingNullableDate("Limits", "MinimumDeliveryNoteDate");
			DateInsertMinimum = dt;
			var result = this;

			var packingList = criteria.PackingList;

			// The same two guards as the stored create run against the given object's values, not
			// against freshly loaded ones.
			if (packingList.LieferscheinId != 0)
				throw new InvalidOperationException("LieferscheinAllreadyCreated");

			if (packingList.IsCanceled)
				throw new InvalidOperationException("PackingListCanceled");

			var indent = Library.Models.IndentManagement.Indent.GetByPrimaryId(packingList.IndentId);

			result.IndentId = indent.IndentId;
			result.Notice = indent.Notice;
			result.Warning = indent.Warning;
			result.HeaderText = indent.HeaderText;
			result.FooterText = indent.FooterText;
			result.CustomerText = indent.CustomerText;
			result.OwnText = indent.OwnText;
			result.StorageLocationId = indent.StorageLocationId;

			result.CustomerId = indent.CustomerId;
			result.CustomerName = indent.CustomerName;
			result.CustomerNameAffex = indent.CustomerNameAffex;
			result.CustomerCreditTotal = indent.CustomerCreditTotal;
			result.CustomerNotice = indent.CustomerNotice;
			result.CustomerWarning = indent.CustomerWarning;
			result.CustomerDBCurrencyCopyId = indent.CustomerCurrencyId;
			result.DebitorNumber = indent.DebitorNumber;
			result.CustomerTaxId = indent.CustomerTaxId;

			result.JobReference = indent.JobReference;


			result.DeliveryNotice = indent.DeliveryNotice;
			result.ContactNotice = indent.ContactNotice;

			result.NumberRangeId = indent.NumberRangeId;

			var creatorUser = PromotionalOfficePrincipalBase.User;
			result.CreatorId = creatorUser.Id;
			result.CreatorLastName = creatorUser.LastName;
			result.CreatorFirstName = creatorUser.FirstName;

			result.AgentId = indent.AgentId;
			result.AgentFirstName = indent.AgentFirstName;
			result.AgentLastName = indent.AgentLastName;

			result.DeliveryTermId = indent.DeliveryTermId;
			result.DeliveryTermShow = indent.DeliveryTermShow;
			result.DeliveryTermDescription = indent.DeliveryTermDescription;

			result.PhoneContactDetailId = indent.PhoneContactDetailId;
			result.PhoneValue = indent.PhoneValue;
			result.FaxContactDetailId = indent.FaxContactDetailId;
			result.FaxValue = indent.FaxValue;
			result.MobilContactDetailId = indent.MobilContactDetailId;
			result.MobilValue = indent.MobilValue;
			result.SkypeContactDetailId = indent.SkypeContactDetailId;
			result.SkypeValue = indent.SkypeValue;
			result.HomePageContactDetailId = indent.HomePageContactDetailId;
			result.HomePageValue = indent.HomePageValue;

			result.CustomerLanguageId = indent.CustomerLanguageId;
			result.AgentLanguageId = indent.AgentLanguageId;

			result.DispatchTypeId = indent.DispatchTypeId;
			result.DispatchTypeShow = indent.DispatchTypeShow;
			result.DispatchTypeDescription = indent.DispatchTypeDescription;

			result.SaleTaxFree = indent.SaleTaxFree;

			result.LoadProperty(PackingListIdProperty, packingList.PrimaryId);

			foreach (var packingListPosition in packingList.PackingListPositions)
			{
				var indentPosition = indent.IndentPositions.GetIndentPosition(packingListPosition.IndentPositionId);
				var liefscheinPosition = result.lieferscheinPositions.AddNew();
				liefscheinPosition.CopyContent(indentPosition, liefscheinPosition);
				liefscheinPosition.HandleLacs = packingListPosition.HandleLacs;
				liefscheinPosition.Quantity = packingListPosition.DeliveryQuantity;

				foreach (var betterment in packingListPosition.PackingListBetterments)
				{
					var indentBetterment = indentPosition.IndentBetterments.GetItem(betterment.LinkArticleColorSizeId, betterment.BettermentPositionId, betterment.BettermentDetailsId);
					var liefscheinBetterment = liefscheinPosition.LieferscheinListBetterments.AddNew();
					liefscheinBetterment.CopyContent(indentBetterment, liefscheinBetterment);
					liefscheinBetterment.SetQuantity(packingListPosition.DeliveryQuantity);
				}
			}

			result.BuyingPrice = 0;
			result.SellingPrice = 0;
			result.DiscountValue = 0;
			result.DiscountType = false;
		}

		/// <summary>
		/// Wraps the given packing list in preview criteria and creates the note through the data
		/// portal. Unlike CreateFromPackingList, it does not unwrap data portal exceptions.
		/// </summary>
		public static Lieferschein CreateFromPackingListforPreview(PackingList packingList)
		{
			return DataPortal.Create<Lieferschein>(new PackingListCriteriaWithPreview(packingList));
		}
		#endregion

		#region Status methods
		/// <summary>
		/// Cancellation runs as a separate command on the note's id. forceCancel is passed through
		/// unchanged.
		/// </summary>
		public static void CancelLieferschein(long lieferscheinId, bool forceCancel = false)
		{
			LieferscheinCancelCommand.Execute(lieferscheinId, forceCancel);
		}

		/// <summary>
		/// Server-side fetch by id. It performs the same data portal fetch as GetByPrimaryId.
		/// </summary>
		internal static Lieferschein GetByPrimaryIdOnServer(long primaryId)
		{
			return DataPortal.Fetch<Lieferschein>(new GetByIdCriteria(primaryId));
		}
		#endregion

		#region IReport

		/// <summary>
		/// Report salutations are built from the dispatch address fields and the dispatch address
		/// language.
		/// </summary>
		public string ContactPersonReportSalutation
		{
			get
			{
				return StringHelper.CreateReportSalutation(Address.DispatchAddress.Salutation, Address.DispatchAddress.LastName, Address.DispatchAddress.Gender, Address.DispatchAddress.AlternativeSalutation, Address.DispatchAddress.Language);
			}
		}

		public string ContactPersonReportAddressSalutation
		{
			get
			{
				return StringHelper.CreateReportAddressSalutation(Address.DispatchAddress.Salutation, Address.DispatchAddress.FirstName, Address.DispatchAddress.LastName, Address.DispatchAddress.Language);
			}
		}

		/// <summary>
		/// Reports identify this object by the Lieferschein reference type.
		/// </summary>
		public PrimaryReferenceType ReferenceType
		{
			get { return PrimaryReferenceType.Lieferschein; }
		}

		/// <summary>
		/// Refuses to save objects flagged PrintOnly. After the base save, it loads the note again
		/// by id, so the caller gets database-set values and freshly loaded children. Callers must
		/// use the returned instance.
		/// </summary>
		[Transactional(TransactionalTypes.TransactionScope)]
		public new Lieferschein Save()
		{
			if (PrintOnly)
				throw new InvalidOperationException("SaveNotAllowedOnPrintObjects");

			var lieferschein = base.Save();
			lieferschein = GetByPrimaryId(lieferschein.PrimaryId);
			return lieferschein;
		}

		#endregion

		/// <summary>
		/// IOwner members. Owned records point to this note through the Lieferschein reference type
		/// and its primary id.
		/// </summary>
		public PrimaryReferenceType OwnerType
		{
			get { return PrimaryReferenceType.Lieferschein; }
		}

		public long OwnerId
		{
			get { return PrimaryId; }
		}

		/// <summary>
		/// Creates an empty package collection on the first read when none was loaded, so
		/// UpdateChildren can always call RemoveEmptyPackages on it.
		/// </summary>
		public DeliveryPackageCollection PackageList
		{
			get
			{
				if (!FieldManager.FieldExists(PackageListProperty))
				{
					LoadProperty(PackageListProperty, DeliveryPackageCollection.Create());
				}
				return GetProperty(PackageListProperty);
			}
		}




		/// <summary>
		/// Creates a blank note as a root (asChild false) through POSwitchBase, without any packing
		/// list data.
		/// </summary>
		public static Lieferschein NewLieferschein()
		{
			return POSwitchBase<Lieferschein>.NewObject(false);
		}

		/// <summary>
		/// Moves candidates marked AddNow into the positions, using the same sort-number placement
		/// as expenses in the create method. Candidates not marked are skipped. For example, with
		/// sort numbers 10, 20, 30 and a candidate of 25, it lands after 20.
		/// </summary>
		public void InsertExpensesFromPossibleExpensesList()
		{
			foreach (var item in PossibleDeliveryNoteExpenseList)
			{
				if (!item.AddNow)
					continue;

				var currentIndex = 0;

				for (var j = 0; j < lieferscheinPositions.Count; j++)
				{
					var currentPosition = lieferscheinPositions[j];

					if (currentPosition.SortNumber < item.Position.SortNumber && j > currentIndex)
						currentIndex = j;
				}

				lieferscheinPositions.Insert(currentIndex + 1, item.Position);
			}
		}

		/// <summary>
		/// Marks the note and every position as canceled, then closes the note. Nothing is written
		/// to the database until the object is saved.
		/// </summary>
		public void MarkForCanceling()
		{
			IsCanceled = true;

			foreach (var position in lieferscheinPositions)
			{
				position.MarkForCanceling();
			}

			IsClosed = true;
		}
	}
}
