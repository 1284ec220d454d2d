/*
 * Loads the margin calculation rows returned by the list query into a bindable list through the
 * CSLA data portal. It also offers a static lookup of the wanted margin for a position's total
 * buying price. GetList triggers the fetch, in which PrepareFetch sets up the query and Fetch
 * turns each row into an item.
 */
using System;
using System.Linq.Expressions;
using Csla;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.Common.Queries;
using Beldelin.PromotionalOffice.Library.Models.Criterias;

namespace Beldelin.PromotionalOffice.Library.Models.Common
{
	[Serializable()]
	public class MarginCalculationList : PORootListBase<MarginCalculationList, MarginCalculationItem>
	{
		#region Business Methods

		/// <summary>
		/// Runs GetWantedMarginCommand through the data portal and returns its Result; the list
		/// itself is not loaded for this.
		/// </summary>
		public static decimal GetMarginForPositionBuyingPrice(decimal buyingPricePositionTotal)
		{
			try
			{
				var command = DataPortal.Execute(new GetWantedMarginCommand(buyingPricePositionTotal));
				return command.Result;
			}
			catch (DataPortalException e)
			{
				// unpack inner exception and repackage as a business exception
				throw e.BusinessException;
			}
		}

		#endregion

		#region Factory Methods

		public static MarginCalculationList GetList()
		{
			try
			{
				return DataPortal.Fetch<MarginCalculationList>();
			}
			catch (DataPortalException e)
			{
				// unpack inner exception and repackage as a business exception
				throw e.BusinessException;
			}
		}

		#endregion

		#region SQL

			protected override void PrepareFetch(SqlCommand cm)
			{
				SQLMarginCalculation.GetList.PrepareSqlCommand(cm);
			}

			protected override void Fetch(Csla.Data.SafeDataReader dr)
			{
				while (dr.Read())
				{
					this.Add(MarginCalculationItem.GetObject(dr));
				}
			}

		#endregion

		#region Additional

		/// <summary>
		/// Called when a bound control or AddNew asks for a new row; the item is added before it is
		/// returned.
		/// </summary>
		protected override object AddNewCore()
		{
			MarginCalculationItem item = MarginCalculationItem.CreateNewObject();
			Add(item);
			return item;
		}

		#endregion
	}
}
