/*
 * Holds a read-only CSLA list of StockOverviewItem rows, together with static entry points for
 * searching stock and changing stock levels. Search chooses a command class from the argument's
 * runtime type, runs it through the DataPortal and returns the list the command built.
 * CreateFromSearch and Create fill a new list by briefly lifting IsReadOnly and pausing
 * list-change events, then restoring both. ChangeStockAmount and ArticleSwitching send command
 * objects through the DataPortal and rethrow the business exception wrapped inside any
 * DataPortalException.
 */
using System;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Models.Views{

	[Serializable]
	public class StockOverviewList :Csla.ReadOnlyListBase<StockOverviewList,StockOverviewItem>{
		#region Authorization

		/// <summary>
		/// All three checks return true unconditionally, so the SecurityException branches below
		/// are never reached as written.
		/// </summary>
		public static bool CanGetObject()	{
			return true;
			}

		public static bool CanSearch()
		{
		 return true;
		}

		public static bool CanChangeStockAmount()
		{
			return true;
		}
		#endregion
		#region factory methods

		private StockOverviewList(){/*Prevent direct creation*/}

		/// <summary>
		/// Returns an empty list, still read-only.
		/// </summary>
		internal static StockOverviewList NewObject(){
			return new StockOverviewList();
			}
		internal static StockOverviewList CreateFromSearch(SqlCommand cm)
		{
			StockOverviewList myRet = new StockOverviewList();
			// Add is only accepted while IsReadOnly is false, and events stay off during the load
			// so bound views are not notified once per row.
			myRet.IsReadOnly = false;
			myRet.RaiseListChangedEvents = false;
			using (SafeDataReader dr = new SafeDataReader(cm.ExecuteReader()))
			{
				while (dr.Read())
				{
					myRet.Add(StockOverviewItem.GetItem(dr));
				}
			}
			myRet.RaiseListChangedEvents = true;
			myRet.IsReadOnly = true;
			return myRet;
		}

		/// <summary>
		/// Wraps a single existing item in a new read-only list.
		/// </summary>
		public static StockOverviewList Create(StockOverviewItem myItem)
		{
			StockOverviewList myRet = new StockOverviewList();
			myRet.IsReadOnly = false;
			myRet.RaiseListChangedEvents = false;
			myRet.Add(myItem);
			myRet.RaiseListChangedEvents = true;
			myRet.IsReadOnly = true;
			return myRet;
		}

		#endregion

		#region Data Access

		#region Search

		public static StockOverviewList Search(SearchArguments.StockSearchBaseArgument myArgument)
		{
		if (!CanSearch())
		{
			throw new System.Security.SecurityException("User not authorized to convert a Customer to a Supplier");
		}

		StockSearchBaseCommand myCommand = null;

		// Only StockSearchDialogArgument maps to a command, so any other argument type ends in
		// NotImplementedException. A null argument fails the type test and then throws when
		// GetType is called on it.
		if (myArgument is SearchArguments.StockSearchDialogArgument)
			 myCommand = new StockSearchDialogCommand(myArgument as SearchArguments.StockSearchDialogArgument);

		if (myCommand == null)
			throw new NotImplementedException("No Search Defined for " + myArgument.GetType());

		// The portal returns the executed command instance, so Result is read from the returned
		// object and not from the local one that was passed in.
		myCommand = DataPortal.Execute<StockSearchBaseCommand>(myCommand);
		return myCommand.Result;
		}
		#endregion

			#region ChangeStockAmount
			public static void ChangeStockAmount(long linkArticleColorSizeId, int storageAreaId, int storageLocationId, PromotionalOffice.Common.Quantity newAmount, string notice)
			{
				if (!CanChangeStockAmount())
				{
					throw new System.Security.SecurityException("User not authorized to convert a Customer to a Supplier");
				}
				try
				{
					DataPortal.Execute(new StockManagement.ChangeStockAmountCommand(linkArticleColorSizeId, storageAreaId, storageLocationId, newAmount, notice));
				}
				catch (Csla.DataPortalException dpe)
				{
					// Callers receive the exception raised inside the command rather than the
					// portal wrapper.
					throw dpe.BusinessException;
				}
			}
			#endregion

			public static void ArticleSwitching(int locationId, int oldAreaId, int newAreaId, long linkArticleColorSizeId, PromotionalOffice.Common.Quantity amount, long handleLacs)
			{
				if (!CanChangeStockAmount())
				{
					throw new System.Security.SecurityException("User not authorized to convert a Customer to a Supplier");
				}
				try
				{
					DataPortal.Execute(new StockManagement.StockArticleSwitchingCommand(locationId, oldAreaId, newAreaId, linkArticleColorSizeId, amount, handleLacs));
				}
				catch (Csla.DataPortalException dpe)
				{
					throw dpe.BusinessException;
				}
			}
	
		#endregion
	}
}
