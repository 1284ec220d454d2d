/*
 * Holds the stock reservations of one order position as a CSLA child list of
 * OrderPositionReservation items. The list is created empty through the data portal, or filled
 * from the current SafeDataReader with one item per remaining row. New items enter only through
 * Add with an object built beforehand. Items can be looked up by any of three Guid keys, and each
 * lookup throws DataNotFoundException when nothing matches.
 */
using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
	[Serializable]
	public class OrderPositionReservationList : BusinessBindingListBase<OrderPositionReservationList, OrderPositionReservation>
	{
		/// <summary>
		/// Refusing AddNewCore stops data binding, such as a grid's new row, from creating blank
		/// reservations.
		/// </summary>
		protected override object AddNewCore()
		{
			throw new NotSupportedException("Use Add() with new object instead");
		}

		/// <summary>
		/// With the error flag set, any call to AddNew fails at compile time, which hides the
		/// inherited method.
		/// </summary>
		[Obsolete("Use Add() with new object instead", true)]
		public new OrderPositionReservation AddNew()
		{
			return base.AddNew();
		}

		#region Factory Methods

		private OrderPositionReservationList()
		{
			/* Require use of factory method */
		}

		internal static OrderPositionReservationList CreateNew()
		{
			return DataPortal.CreateChild<OrderPositionReservationList>();
		}

		internal static OrderPositionReservationList GetList(SafeDataReader dr)
		{
			return DataPortal.FetchChild<OrderPositionReservationList>(dr);
		}

		private void Child_Fetch(SafeDataReader dr)
		{
			// List-changed notifications are switched off while loading so that binding receives
			// no event per added row, then switched back on.
			RaiseListChangedEvents = false;
			while (dr.Read())
				Add(OrderPositionReservation.GetObject(dr));
			RaiseListChangedEvents = true;
		}

		#endregion

		#region Child methods

		public long OrderPositionId
		{
			get
			{
				// Assumes the list's parent is the OrderPosition that owns it.
				var orderPosition = Parent as OrderPosition;
				return orderPosition.OrderPositionId;
			}
		}

		/// <summary>
		/// Linear scan that returns the first reservation whose link id matches.
		/// </summary>
		public OrderPositionReservation GetItem(Guid linkOrderPositionIndentManagementDataId)
		{
			foreach (OrderPositionReservation orderPositionReservation in this)
			{
				if (orderPositionReservation.LinkOrderPositionIndentManagementDataId == linkOrderPositionIndentManagementDataId)
					return orderPositionReservation;
			}

			throw new DataNotFoundException(string.Format("LinkOrderPositionIndentManagementDataId not found: {0}", linkOrderPositionIndentManagementDataId));
		}

		/// <summary>
		/// Reservations with no position data id can never match here.
		/// </summary>
		public OrderPositionReservation GetItemByIndentManagerPositionDataId(Guid indentManagerPositionDataId)
		{
			foreach (OrderPositionReservation orderPositionReservation in this)
			{
				if (orderPositionReservation.IndentManagerPositionDataId != null && orderPositionReservation.IndentManagerPositionDataId == indentManagerPositionDataId)
					return orderPositionReservation;
			}

			throw new DataNotFoundException(string.Format("IndentManagerPositionDataId not found: {0}", indentManagerPositionDataId));
		}

		public OrderPositionReservation GetItemByIndentManagerBettermentDataId(Guid indentManagerBettermentDataId)
		{
			foreach (OrderPositionReservation orderPositionReservation in this)
			{
				if (orderPositionReservation.IndentManagerBettermentDataId != null && orderPositionReservation.IndentManagerBettermentDataId == indentManagerBettermentDataId)
					return orderPositionReservation;
			}

			throw new DataNotFoundException(string.Format("IndentManagerBettermentDataId not found: {0}", indentManagerBettermentDataId));
		}
		#endregion
	}
}
