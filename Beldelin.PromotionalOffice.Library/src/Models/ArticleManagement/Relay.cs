/*
 * CSLA child object holding a price for a quantity of units, with a currency, a selling/buying
 * flag and a complete-price flag. The internal factories call DataPortal.CreateChild or
 * FetchChild, which run the matching Child_Create overload or Child_Fetch locally. The owning
 * parent saves it by passing its SqlConnection and ArticleColorSize to Child_Insert, Child_Update
 * or Child_DeleteSelf. New objects get temporary ids from a static counter that all instances
 * share. The row timestamp kept from fetch or insert is sent back on update. The
 * duplicate-quantity rule looks at sibling relays through the parent RelayList.
 */
using System;
using System.Collections.Generic;
using Csla;
using Csla.Core;
using Csla.Data;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Module.Translator;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
	using Devart.Data.SqlServer;

	[Serializable]
	public class Relay : DisposableBusinessBase<Relay>
	{
		#region Business Methods

		/// <summary>
		/// Shared by every Relay in the process. It only ever decreases, so unsaved relays get ids
		/// 0 minus 1, minus 2, and so on.
		/// </summary>
		private static int lastNewId;

		/// <summary>
		/// Row version read in Child_Fetch or returned by insert/update. Child_Update sends it back
		/// so the stored procedure can compare versions.
		/// </summary>
		private byte[] timestamp;

		/// <summary>
		/// Gives a new object a distinct negative id until Child_Insert replaces it with the id the
		/// database returns. Example: the first call sets RelayId to -1 and the next to -2.
		/// </summary>
		private void CreateUniqueId()
		{
			lastNewId--;
			RelayId = lastNewId;
		}

		internal static readonly PropertyInfo<long> CurrencyIdProperty = RegisterProperty<long>(p => p.CurrencyId);
		public long CurrencyId
		{
			get { return GetProperty(CurrencyIdProperty); }
			set { SetProperty(CurrencyIdProperty, value); }
		}

		internal static readonly PropertyInfo<long> RelayIdProperty = RegisterProperty<long>(p => p.RelayId);
		public long RelayId
		{
			get { return GetProperty(RelayIdProperty); }
			private set { SetProperty(RelayIdProperty, value); }
		}

		public static PropertyInfo<long> AmountOfUnitsProperty = RegisterProperty<long>(p => p.AmountOfUnits);

		public static PropertyInfo<bool> IsSellingRelayProperty = RegisterProperty<bool>(p => p.IsSellingRelay);

		internal static readonly PropertyInfo<decimal> PriceProperty = RegisterProperty<decimal>(p => p.Price);
		public decimal Price
		{
			get { return GetProperty(PriceProperty); }
			set { SetProperty(PriceProperty, value); }
		}

		public long AmountOfUnits
		{
			get { return GetProperty(AmountOfUnitsProperty); }
			set { SetProperty(AmountOfUnitsProperty, value); }
		}

		public bool IsSellingRelay
		{
			get { return GetProperty(IsSellingRelayProperty); }
			set { SetProperty(IsSellingRelayProperty, value); }
		}

		public static PropertyInfo<bool> IsTempProperty = RegisterProperty<bool>(p => p.IsTemp);
		public bool IsTemp
		{
			get { return GetProperty(IsTempProperty); }
			set { SetProperty(IsTempProperty, value); }
		}

		public static PropertyInfo<bool> IsCompletePriceProperty = RegisterProperty<bool>(p => p.IsCompletePrice);
		public bool IsCompletePrice
		{
			get { return GetProperty(IsCompletePriceProperty); }
			set { SetProperty(IsCompletePriceProperty, value); }
		}

		/// <summary>
		/// Builds a new child with quantity 0 and price 0.00 through the quantity/price factory; it
		/// does not return a shared instance.
		/// </summary>
		public static Relay Empty
		{
			get { return Create(0, 0.00m); }
		}

		protected override object GetIdValue()
		{
			return RelayId;
		}
		protected override void AddBusinessRules()
		{
			// Quantity must be at least 1, so a quantity of 0 is reported as broken.
			BusinessRules.AddRule(new MinValue<long>(AmountOfUnitsProperty, 1));
			// Compares the quantity against sibling relays in the same list.
			BusinessRules.AddRule(new CheckDuplicatesRule(AmountOfUnitsProperty));
		}

		#region Rules

		/// <summary>
		/// Finds other relays in the parent RelayList with the same AmountOfUnits. The text of the
		/// error comes from the translator service's "DuplicateItem" string.
		/// </summary>
		private class CheckDuplicatesRule : BusinessRule
		{
			public CheckDuplicatesRule(IPropertyInfo primaryProperty) : base(primaryProperty)
			{
				InputProperties = new List<IPropertyInfo> { PrimaryProperty };
			}

			protected override void Execute(RuleContext context)
			{
				Relay relay;

				// Any target that is not a Relay is skipped without a result.
				if (context.Target as Relay != null)
				{
					relay = (context.Target as Relay);
				}
				else
				{
					return;
				}

				var relayList = (relay.Parent as RelayList);
				// A relay with no RelayList parent, such as a standalone one, is never reported as
				// a duplicate.
				if (relayList != null)
				{
					foreach (Relay item in relayList)
					{
						// Reference inequality leaves the relay itself out. One error result is
						// added for each matching sibling, so two duplicates give two results.
						if (item != relay && item.AmountOfUnits == relay.AmountOfUnits)
						{
							var translatorModule = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
							var message = translatorModule.GetLanguageString("DuplicateItem");
							context.AddErrorResult(PrimaryProperty, message);
						}
					}
				}
			}
		}

		#endregion

		#endregion

		#region Factory Methods

		/// <summary>
		/// Private so instances come only from the data portal factories.
		/// </summary>
		private Relay() { }

		internal static Relay Create(bool isSellingRelay)
		{
			return DataPortal.CreateChild<Relay>(isSellingRelay);
		}

		internal static Relay Create(RelayFutureChangeItem relayFutureChangeItem)
		{
			return DataPortal.CreateChild<Relay>(relayFutureChangeItem);
		}

		internal static Relay Create(int quantity, decimal price)
		{
			return DataPortal.CreateChild<Relay>(quantity, price);
		}

		internal static Relay FetchItem(SafeDataReader dr)
		{
			return DataPortal.FetchChild<Relay>(dr);
		}

		[RunLocal]
		private void Child_Create(bool isSellingRelay)
		{
			// BypassPropertyChecks keeps these assignments from running rules or raising change
			// notifications one by one.
			using (BypassPropertyChecks)
			{
				CreateUniqueId();
				// Currency id 1 is set by default here and in the quantity/price overload; the
				// future-change overload copies DBCurrencyId instead.
				CurrencyId = 1;
				IsSellingRelay = isSellingRelay;
			}
			base.Child_Create();
		}

		[RunLocal]
		private void Child_Create(RelayFutureChangeItem relayFutureChangeItem)
		{
			using (BypassPropertyChecks)
			{
				CreateUniqueId();
				Price = relayFutureChangeItem.Price;
				CurrencyId = relayFutureChangeItem.DBCurrencyId;
				AmountOfUnits = relayFutureChangeItem.Quantity;
				IsSellingRelay = relayFutureChangeItem.IsSellingRelay;
				IsCompletePrice = relayFutureChangeItem.IsCompletePrice;
			}
			base.Child_Create();
		}

		[RunLocal]
		private void Child_Create(int quantity, decimal price)
		{
			using (BypassPropertyChecks)
			{
				CreateUniqueId();
				CurrencyId = 1;
				AmountOfUnits = quantity;
				Price = price;
			}
			base.Child_Create();
		}

		[RunLocal]
		private void Child_Fetch(SafeDataReader dr)
		{
			// Maps columns by ordinal: 0 id, 3 price, 4 currency, 5 quantity, 6 selling flag, 8
			// temp flag, 11 complete price, 12 timestamp. Changing the SELECT's column order
			// breaks this mapping.
			using (BypassPropertyChecks)
			{
				RelayId = dr.GetInt64(0);
				Price = dr.GetDecimal(3);
				CurrencyId = dr.GetInt64(4);
				AmountOfUnits = dr.GetInt64(5);
				IsSellingRelay = dr.GetBoolean(6);
				IsTemp = dr.GetBoolean(8);
				timestamp = (byte[])dr[12];
				IsCompletePrice = dr.GetBoolean(11);
			}
		}

		#endregion

		#region Data Access

		private void Child_Insert(SqlConnection cn, ArticleColorSize parent)
		{
			using (BypassPropertyChecks)
			{
				using (SqlCommand cm = cn.CreateCommand())
				{
					SQLRelay.CreateNew.PrepareSqlCommand(cm);
					// The parent's LinkArticleColorSizeId links the new row to its parent.
					cm.Parameters.Add("TargetId", SqlType.BigInt).Value = parent.LinkArticleColorSizeId;
					cm.Parameters.Add("PrimaryReferenceTypeId", SqlType.Int).Value = 14;
					cm.Parameters.Add("CurrencyId", SqlType.BigInt).Value = CurrencyId;
					cm.Parameters.Add("IsSellingRelay", SqlType.Bit).Value = IsSellingRelay;
					
					SqlParameter p = cm.Parameters.Add("Price", SqlType.Decimal);
					p.Value = Price;
					// Precision 16 and scale 4 fix how the price is sent, e.g. 12.34567 is carried
					// with four decimal places.
					p.Precision = 16;
					p.Scale = 4;
					
					cm.Parameters.Add("Quantity", SqlType.BigInt).Value = AmountOfUnits;
					cm.Parameters.Add("AllRoundPrice", SqlType.Bit).Value = IsCompletePrice;
					cm.Parameters.Add("NewRelayId", SqlType.BigInt).Direction = System.Data.ParameterDirection.Output;
					cm.Parameters.Add("NewTimestamp", SqlType.Timestamp).Direction = System.Data.ParameterDirection.Output;
					
					cm.ExecuteNonQuery();
					
					// The new timestamp and id returned by the procedure replace the temporary
					// negative id, so a later Child_Update targets the stored row.
					timestamp = (byte[])cm.Parameters["NewTimestamp"].Value;
					RelayId = (long)cm.Parameters["NewRelayId"].Value;
				}
			}
		}

		private void Child_Update(SqlConnection cn, ArticleColorSize parent)
		{
			using (BypassPropertyChecks)
			{
				using (SqlCommand cm = cn.CreateCommand())
				{
					SQLRelay.Update.PrepareSqlCommand(cm);
					cm.Parameters.Add("RelayId", SqlType.BigInt).Value = RelayId;
					// The timestamp from the last fetch, insert or update goes back to the
					// procedure for the version check.
					cm.Parameters.Add("Timestamp", SqlType.Timestamp).Value = timestamp;
					cm.Parameters.Add("CurrencyId", SqlType.BigInt).Value = CurrencyId;
					cm.Parameters.Add("IsSellingRelay", SqlType.Bit).Value = IsSellingRelay;
					
					SqlParameter p = cm.Parameters.Add("Price", SqlType.Decimal);
					p.Value = Price;
					p.Precision = 16;
					p.Scale = 4;
					
					cm.Parameters.Add("Quantity", SqlType.BigInt).Value = AmountOfUnits;
					cm.Parameters.Add("AllRoundPrice", SqlType.Bit).Value = IsCompletePrice;
					cm.Parameters.Add("NewRelayId", SqlType.BigInt).Direction = System.Data.ParameterDirection.Output;					
					cm.Parameters.Add("NewTimestamp", SqlType.Timestamp).Direction = System.Data.ParameterDirection.Output;
					
					cm.ExecuteNonQuery();

					// The returned timestamp must be kept so the next update sends the current row
					// version.
					timestamp = (byte[])cm.Parameters["NewTimestamp"].Value;
					RelayId = (long)cm.Parameters["NewRelayId"].Value;
				}
			}
		}

		private void Child_DeleteSelf(SqlConnection cn, ArticleColorSize parent)
		{
			using (SqlCommand cm = cn.CreateCommand())
			{
				SQLRelay.Delete.PrepareSqlCommand(cm);
				cm.Parameters.Add("RelayId", SqlType.BigInt).Value = RelayId;
				cm.ExecuteNonQuery();
			}
		}
		
		/// <summary>
		/// Deletes the stored row directly, outside the parent's save. Unchanged or never-saved
		/// relays are left as they are.
		/// </summary>
		internal void DeleteSelf(SqlConnection cn)
		{
			if (!IsDirty)
			{
				return;
			}

			if (IsNew)
			{
				return;
			}

			ExecuteDelete(cn);

			// MarkNew turns the object back into a new one, so a later save inserts it again
			// instead of updating the deleted row.
			MarkNew();
		}

		private void ExecuteDelete(SqlConnection cn)
		{
			using (SqlCommand cm = cn.CreateCommand())
			{
				SQLRelay.Delete.PrepareSqlCommand(cm);
				cm.Parameters.Add("RelayId", SqlType.BigInt).Value = RelayId;
				cm.ExecuteNonQuery();
			}
		}


		#endregion


		/// <summary>
		/// Copies price, quantity and the two flags from a future-change item through the normal
		/// setters, so rules and dirty tracking run. CurrencyId and RelayId keep their current
		/// values.
		/// </summary>
		public void UseChanges(RelayFutureChangeItem relayFutureChangeItem)
		{
			this.Price = relayFutureChangeItem.Price;
			this.AmountOfUnits = relayFutureChangeItem.Quantity;
			this.IsSellingRelay = relayFutureChangeItem.IsSellingRelay;
			this.IsCompletePrice = relayFutureChangeItem.IsCompletePrice;
		}
	}
}
