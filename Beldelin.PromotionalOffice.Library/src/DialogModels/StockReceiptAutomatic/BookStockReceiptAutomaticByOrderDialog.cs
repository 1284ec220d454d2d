/*
 * Models a dialog that books one stock receipt quantity automatically onto a list of indent lines,
 * with any rest left for free storage. The parent object holds the total to book, the date and
 * direction choices and a storage area, and owns a child list of sub items that each carry ordered
 * and received quantities for one indent. Distibute walks the items date by date and gives each up
 * to its open quantity until the total is used up. Rules on the parent and on each item flag
 * over-distribution, and OnChildChanged re-raises the computed totals so that they are
 * recalculated and rechecked after any item edit.
 */
using System;
using System.Collections.Generic;

namespace Beldelin.PromotionalOffice.Library.DialogModels.StockReceiptAutomatic
{
	using Csla;
	using Csla.Core;
	using Csla.Rules;
	using Csla.Rules.CommonRules;

	using Beldelin.PromotionalOffice.Common;
	using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
	using Beldelin.PromotionalOffice.Library.Models;
	using Beldelin.PromotionalOffice.Library.Models.StockManagement;
	using Beldelin.PromotionalOffice.Module.Translator;

	[Serializable]
	public class BookStockReceiptAutomaticByOrderDialogObject : DisposableBusinessBase<BookStockReceiptAutomaticByOrderDialogObject>
	{
		public enum DateSelection
		{
			IndentInsertDate,
			WishDeliveryDate,
		}

		public enum DirectionSelection
		{
			OldestFirst,
			JungestFirst,
		}

		/// <summary>
		/// Parent rule: QuantityForFreeStorage is QuantityToBook minus the sum of all items, so a
		/// negative amount means the items were given more than the total. For example, a total of
		/// 10 with items at 6 and 7 gives -3 and an error.
		/// </summary>
		private class CheckQuantityRule : BusinessRule
		{
			public CheckQuantityRule(IPropertyInfo primaryProperty)
				: base(primaryProperty)
			{
				this.InputProperties = new List<IPropertyInfo> { PrimaryProperty };
			}

			protected override void Execute(RuleContext context)
			{
				var target = context.Target as BookStockReceiptAutomaticByOrderDialogObject;

				if (target == null)
				{
					return;
				}

				// Derived on every read from the current total and items; it is not a stored
				// value.
				var quantityRest = target.QuantityForFreeStorage;

				if (quantityRest.Amount < 0)
				{
					var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
					var errorMessage = translator.GetLanguageString("ToMuchDistributed");

					context.AddErrorResult(this.PrimaryProperty, errorMessage);
				}
			}
		}

		private static readonly PropertyInfo<DateSelection> DateSelectedProperty = RegisterProperty<DateSelection>(p => p.DateSelected);

		public DateSelection DateSelected
		{
			get { return this.GetProperty(DateSelectedProperty); }
			set { this.SetProperty(DateSelectedProperty, value); }
		}

		private static readonly PropertyInfo<DirectionSelection> DirectionSelectedProperty = RegisterProperty<DirectionSelection>(p => p.DirectionSelected);

		public DirectionSelection DirectionSelected
		{
			get { return this.GetProperty(DirectionSelectedProperty); }
			set { this.SetProperty(DirectionSelectedProperty, value); }
		}

		private static readonly PropertyInfo<int> SelectedStorageAreaIdProperty = RegisterProperty<int>(p => p.SelectedStorageAreaId);

		public int SelectedStorageAreaId
		{
			get { return this.GetProperty(SelectedStorageAreaIdProperty); }
			// The setter copies the new area id into each item currently in SubList; items added
			// later are not reached by this call.
			set
			{
				this.SetProperty(SelectedStorageAreaIdProperty, value);
				foreach (var item in this.SubList)
				{
					item.StorageAreaId = value;
				}
			}
		}


		private static readonly PropertyInfo<Quantity> QuantityToBookProperty = RegisterProperty<Quantity>(p => p.QuantityToBook);

		public Quantity QuantityToBook
		{
			get { return this.GetProperty(QuantityToBookProperty); }
			set { this.SetProperty(QuantityToBookProperty, value); }
		}


		private static readonly PropertyInfo<Quantity> QuantityForFreeStorageProperty = RegisterProperty<Quantity>(p => p.QuantityForFreeStorage);

		public Quantity QuantityForFreeStorage
		{
			// Recomputed on each get; the registered property info exists only so rules and change
			// notifications can name this value.
			get { return Quantity.SaveSub(this.QuantityToBook, this.QuantityDistributed); }
		}



		private static readonly PropertyInfo<bool> CanBeBookedProperty = RegisterProperty<bool>(p => p.CanBeBooked);

		public bool CanBeBooked
		{
			get
			{
				// Booking needs the parent rules to pass (no over-distribution), every item rule
				// to pass, and a total above zero.
				return this.IsValid && this.SubList.IsValid && this.QuantityToBook.Amount > 0;
			}
		}

		private static readonly PropertyInfo<BookStockReceiptAutomaticByOrderDialogSubList> SubListProperty = RegisterProperty<BookStockReceiptAutomaticByOrderDialogSubList>(p => p.SubList, RelationshipTypes.Child);

		public BookStockReceiptAutomaticByOrderDialogSubList SubList
		{
			get { return this.GetProperty(SubListProperty); }
		}


		private static readonly PropertyInfo<Quantity> QuantityDistributedProperty = RegisterProperty<Quantity>(p => p.QuantityDistributed);

		public Quantity QuantityDistributed
		{
			get
			{
				// Starts from null and folds each item's quantity in with SaveSum; with an empty
				// SubList the result stays null.
				Quantity quantity = null;

				foreach (var item in this.SubList)
				{
					quantity = Quantity.SaveSum(quantity, item.QuantityToBookOnIndent);
				}

				return quantity;
			}
		}


		public BookStockReceiptAutomaticByOrderDialogObject()
		{
			LoadProperty(SubListProperty, new BookStockReceiptAutomaticByOrderDialogSubList());
		}


		public string ArticleName
		{
			get
			{
				// Taken from the first item; an empty list yields an empty string.
				if (this.SubList.Count >= 1)
				{
					return this.SubList[0].ArticleName;
				}

				return string.Empty;
			}
		}

		public long LinkArticleColorSizeId
		{
			get
			{
				// Same first-item lookup as ArticleName; an empty list yields 0.
				if (this.SubList.Count >= 1)
				{
					return this.SubList[0].LinkArticleColorSizeId;
				}

				return 0;
			}
		}



		private StorageAreaList storageAreaSelectionList;

		public StorageAreaList StorageAreaSelectionList
		{
			get { return this.storageAreaSelectionList; }
			internal set { this.storageAreaSelectionList = value; }
		}


		/// <summary>
		/// Spreads QuantityToBook over the items. Items with quantity 5 on day 2, and A (open 4)
		/// and B (open 3) on day 1, with a total of 10 and OldestFirst: A gets 4, B gets 3, C gets
		/// 3. With JungestFirst: C gets 5, A gets 4, B gets 1. Items that share a date are served
		/// in list order.
		/// </summary>
		public void Distibute()
		{
			var dates = new List<DateTime>(this.SubList.Count);

			// The first pass gathers the distinct dates of the chosen kind and resets every item
			// before any quantity is handed out.
			foreach (var item in this.SubList)
			{
				if (this.DateSelected == DateSelection.IndentInsertDate)
				{
					if (!dates.Contains((DateTime)item.IndentInsertDate))
					{
						dates.Add((DateTime)item.IndentInsertDate);
					}
				}
				else
				{
					if (!dates.Contains((DateTime)item.IndentWishDeliveryDate))
					{
						dates.Add((DateTime)item.IndentWishDeliveryDate);
					}
				}

				// Resetting makes items that the loop never reaches end at zero instead of keeping
				// an old value. Clearing PutChangedQuantity matters because the item rule rejects
				// a zero quantity while that flag is set.
				item.QuantityToBookOnIndent = item.QuantityToBookOnIndent.CreateZero();
				item.PutChangedQuantity = false;
			}

			// Ascending order serves the oldest first; reversing it gives youngest first.
			dates.Sort();

			if (this.DirectionSelected == DirectionSelection.JungestFirst)
			{
				dates.Reverse();
			}

			var restQuantity = this.QuantityToBook;

			foreach (var date in dates)
			{
				var items = this.SubList.GetItemsByDate(date, this.DateSelected);

				foreach (var item in items)
				{
					Quantity difference;
					// Each item is capped at its open quantity; if the rest is smaller, the item
					// takes all of it.
					if (restQuantity >= item.MaxQuantityToBookOnIndent)
					{
						difference = item.MaxQuantityToBookOnIndent;
					}
					else
					{
						difference = restQuantity;
					}

					item.QuantityToBookOnIndent = difference;

					restQuantity -= difference;

					// Leaves the inner loop once nothing remains; the outer check below is needed
					// to stop the date loop as well. If the total exceeds all open quantities,
					// both loops run out and the surplus appears in QuantityForFreeStorage.
					if (restQuantity.Amount == 0)
					{
						break;
					}
				}

				if (restQuantity.Amount == 0)
				{
					break;
				}
			}
		}

		protected override void AddBusinessRules()
		{
			base.AddBusinessRules();

			// Attaches the over-distribution check to the computed free-storage property.
			this.BusinessRules.AddRule(new CheckQuantityRule(QuantityForFreeStorageProperty));

			// Lists the booking total, CanBeBooked and SubList as inputs for
			// QuantityForFreeStorage.
			this.BusinessRules.AddRule(new NotifyChangedWhenInputChanged(QuantityForFreeStorageProperty, new IPropertyInfo[] { QuantityToBookProperty, CanBeBookedProperty, SubListProperty }));
		}

		/// <summary>
		/// Item edits do not touch any parent field, so each derived property is marked changed
		/// here. This runs its rules again, including the over-distribution check, and raises
		/// change notifications.
		/// </summary>
		protected override void OnChildChanged(ChildChangedEventArgs e)
		{
			base.OnChildChanged(e);

			this.PropertyHasChanged(SubListProperty);
			this.PropertyHasChanged(QuantityDistributedProperty);
			this.PropertyHasChanged(QuantityForFreeStorageProperty);
			this.PropertyHasChanged(CanBeBookedProperty);
		}
	}

	[Serializable]
	public class BookStockReceiptAutomaticByOrderDialogSubItem : DisposableBusinessBase<BookStockReceiptAutomaticByOrderDialogSubItem>
	{
		public BookStockReceiptAutomaticByOrderDialogSubItem()
		{
			// Required because items live inside SubList and are saved as children of the dialog
			// object.
			MarkAsChild();
		}

		#region properties

		internal static readonly PropertyInfo<Guid?> IndentManagerPositionDataIdProperty = RegisterProperty<Guid?>(p => p.IndentManagerPositionDataId);

		public Guid? IndentManagerPositionDataId
		{
			get { return this.GetProperty(IndentManagerPositionDataIdProperty); }
			set { this.SetProperty(IndentManagerPositionDataIdProperty, value); }
		}


		internal static readonly PropertyInfo<Guid?> IndentManagerBettermentDataIdProperty = RegisterProperty<Guid?>(p => p.IndentManagerBettermentDataId);

		public Guid? IndentManagerBettermentDataId
		{
			get { return this.GetProperty(IndentManagerBettermentDataIdProperty); }
			set { this.SetProperty(IndentManagerBettermentDataIdProperty, value); }
		}


		private static readonly PropertyInfo<bool> PutChangedQuantityProperty = RegisterProperty<bool>(p => p.PutChangedQuantity);

		public bool PutChangedQuantity
		{
			get { return this.GetProperty(PutChangedQuantityProperty); }
			set { this.SetProperty(PutChangedQuantityProperty, value); }
		}

		private static readonly PropertyInfo<Quantity> QuantityToBookOnIndentProperty = RegisterProperty<Quantity>(p => p.QuantityToBookOnIndent);

		public Quantity QuantityToBookOnIndent
		{
			get { return this.GetProperty(QuantityToBookOnIndentProperty); }
			set { this.SetProperty(QuantityToBookOnIndentProperty, value); }
		}

		long orderId;

		private Quantity totalOrderedQuantity;

		public Quantity TotalOrderedQuantity
		{
			get { return this.totalOrderedQuantity; }
			internal set { this.totalOrderedQuantity = value; }
		}

		private Quantity totalReceiptQuantity;

		public Quantity TotalReceiptQuantity
		{
			get { return this.totalReceiptQuantity; }
			internal set { this.totalReceiptQuantity = value; }
		}

		long linkArticleColorSizeId;

		long handleLacs;

		private string articleName;

		public string ArticleName
		{
			get { return this.articleName; }
			internal set { this.articleName = value; }
		}


		private string orderNumber;

		public string OrderNumber
		{
			get { return this.orderNumber; }
			internal set { this.orderNumber = value; }
		}

		private string customerName;

		public string CustomerName
		{
			get { return this.customerName; }
			internal set { this.customerName = value; }
		}

		long orderPositionId;

		private PODate indentWishDeliveryDate;

		public PODate IndentWishDeliveryDate
		{
			get { return this.indentWishDeliveryDate; }
			internal set { this.indentWishDeliveryDate = value; }
		}


		private SmartDate indentInsertDate;

		public SmartDate IndentInsertDate
		{
			get { return this.indentInsertDate; }
			internal set { this.indentInsertDate = value; }
		}




		int storageLocationId;

		private string indentNumberPrefix;
		private string indentNumberSuffix;

		/// <summary>
		/// Joins prefix, number and suffix with no separator; a null prefix or suffix formats as
		/// empty.
		/// </summary>
		public string IndentNumberFull
		{
			get { return string.Format("{0}{1}{2}", this.indentNumberPrefix, this.IndentNumber, this.indentNumberSuffix); }
		}

		private long indentNumber;

		public long IndentNumber
		{
			get { return this.indentNumber; }
			internal set { this.indentNumber = value; }
		}


		private Quantity indentOrderedQuantity;
		
		public Quantity IndentOrderedQuantity
		{
			get { return this.indentOrderedQuantity; }
			internal set { this.indentOrderedQuantity = value; }
		}

		private Quantity indentReceiptQuantity;

		public Quantity IndentReceiptQuantity
		{
			get { return this.indentReceiptQuantity; }
			internal set { this.indentReceiptQuantity = value; }
		}



		/// <summary>
		/// Open quantity for the indent: 10 ordered and 7 received gives 3. Distibute uses it as
		/// the cap.
		/// </summary>
		public Quantity MaxQuantityToBookOnIndent
		{
			get { return this.IndentOrderedQuantity - this.IndentReceiptQuantity; }
		}

		internal long LinkArticleColorSizeId
		{
			get { return this.linkArticleColorSizeId; }
			set { this.linkArticleColorSizeId = value; }
		}

		internal long HandleLacs
		{
			get { return this.handleLacs; }
			set { this.handleLacs = value; }
		}

		internal long OrderId
		{
			get { return this.orderId; }
			set { this.orderId = value; }
		}

		internal long OrderPositionId
		{
			get { return this.orderPositionId; }
			set { this.orderPositionId = value; }
		}

		internal int StorageLocationId
		{
			get { return this.storageLocationId; }
			set { this.storageLocationId = value; }
		}

		internal string IndentNumberPrefix
		{
			get { return this.indentNumberPrefix; }
			set { this.indentNumberPrefix = value; }
		}

		internal string IndentNumberSuffix
		{
			get { return this.indentNumberSuffix; }
			set { this.indentNumberSuffix = value; }
		}

		private int storageAreaId;

		internal int StorageAreaId
		{
			get { return this.storageAreaId; }
			set { this.storageAreaId = value; }
		}
		#endregion



		/// <summary>
		/// Item rule with two mutually exclusive errors; the first returns early so at most one
		/// message is added.
		/// </summary>
		private class CheckQuantityRule : BusinessRule
		{
			public CheckQuantityRule(IPropertyInfo primaryProperty)
				: base(primaryProperty)
			{
				this.InputProperties = new List<IPropertyInfo> { PrimaryProperty };
			}

			protected override void Execute(RuleContext context)
			{
				var target = context.Target as BookStockReceiptAutomaticByOrderDialogSubItem;

				if (target == null)
				{
					return;
				}

				// Booking above the open quantity is rejected unless PutChangedQuantity is set.
				// With 3 open and 5 booked, the flag off gives an error and the flag on passes.
				if (target.QuantityToBookOnIndent > target.MaxQuantityToBookOnIndent && !target.PutChangedQuantity)
				{
					var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
					var errorMessage = translator.GetLanguageString("MoreQuantityOnIndentMustChangeIndentAmount");

					context.AddErrorResult(this.PrimaryProperty, errorMessage);

					return;
				}

				// Setting the flag with nothing booked is rejected, since there is no quantity to
				// change.
				if (target.QuantityToBookOnIndent.Amount == 0 && target.PutChangedQuantity)
				{
					var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
					var errorMessage = translator.GetLanguageString("NoQuantityWillNotChangeIndentQuantity");

					context.AddErrorResult(this.PrimaryProperty, errorMessage);
				}
			}
		}

		protected override void AddBusinessRules()
		{
			base.AddBusinessRules();

			this.BusinessRules.AddRule(new CheckQuantityRule(QuantityToBookOnIndentProperty));
			// Toggling PutChangedQuantity reruns the rules of QuantityToBookOnIndent, so the error
			// appears or clears without editing the quantity.
			this.BusinessRules.AddRule(new Dependency(PutChangedQuantityProperty, QuantityToBookOnIndentProperty));
		}

	}

	[Serializable]
	public class BookStockReceiptAutomaticByOrderDialogSubList : DisposableBusinessListBase<BookStockReceiptAutomaticByOrderDialogSubList, BookStockReceiptAutomaticByOrderDialogSubItem>
	{
		/// <summary>
		/// Returns the items whose selected date kind equals the given date, in list order.
		/// Distibute passes the same DateSelection it used to collect the dates, so each collected
		/// date matches at least one item.
		/// </summary>
		public List<BookStockReceiptAutomaticByOrderDialogSubItem> GetItemsByDate(DateTime dateTime, BookStockReceiptAutomaticByOrderDialogObject.DateSelection dateSelected)
		{
			var items = new List<BookStockReceiptAutomaticByOrderDialogSubItem>();

			foreach (var item in this)
			{
				if (dateSelected == BookStockReceiptAutomaticByOrderDialogObject.DateSelection.IndentInsertDate)
				{
					if (item.IndentInsertDate == dateTime)
					{
						items.Add(item);
					}
				}
				else
				{
					if (item.IndentWishDeliveryDate == dateTime)
					{
						items.Add(item);
					}
				}
			}

			return items;
		}
	}
}
