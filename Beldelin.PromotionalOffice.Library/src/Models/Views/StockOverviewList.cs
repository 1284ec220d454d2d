/*
 * Read-only list of StockOverviewItem rows. Search sends a StockSearchDialogArgument to
 * StockSearchDialogCommand through the CSLA data portal and returns the command's Result. The
 * command in turn calls CreateFromSearch, which reads every row of its SqlCommand into the list
 * and then locks the list.
 */
using System;
using System.Security;

using Csla;
using Csla.Data;

using Devart.Data.SqlServer;

using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.Views.SearchArguments;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.Views
{
    [Serializable]
    public class StockOverviewList : ReadOnlyListBase<StockOverviewList, StockOverviewItem>
    {
        public static bool CanGetObject()
        {
            return true;
        }

        public static bool CanSearch()
        {
            return true;
        }

        private StockOverviewList()
        {
            // require use of factory methods
        }

        internal static StockOverviewList NewObject()
        {
            return new StockOverviewList();
        }
        /// <summary>
        /// Read-only mode and change events are off while rows are added, and both are restored
        /// once the reader is exhausted and disposed.
        /// </summary>
        internal static StockOverviewList CreateFromSearch(SqlCommand cm)
        {
            var stockOverviewList = new StockOverviewList { IsReadOnly = false, RaiseListChangedEvents = false };

            using (SafeDataReader dataReader = new SafeDataReader(cm.ExecuteReader()))
            {
                while (dataReader.Read())
                {
                    stockOverviewList.Add(StockOverviewItem.GetItem(dataReader));
                }
            }
            stockOverviewList.RaiseListChangedEvents = true;
            stockOverviewList.IsReadOnly = true;
            return stockOverviewList;
        }

        public static StockOverviewList Search(StockSearchBaseArgument myArgument)
        {
            if (!CanSearch()) throw new SecurityException("User not authorized to search StockOverviewList");

            StockSearchBaseCommand searchCommand = null;

            // StockSearchDialogArgument is the only mapped type. Any other subclass, or a null
            // argument through GetType(), ends in an exception below.
            if (myArgument is StockSearchDialogArgument)
            {
                searchCommand = new StockSearchDialogCommand(myArgument as StockSearchDialogArgument);
            }

            if (searchCommand == null)
            {
                throw new NotImplementedException("No Search Defined for " + myArgument.GetType());
            }

            // The list is read from the instance the portal returns, not from searchCommand.
            var cmdResult = Csla.DataPortal.Execute(searchCommand);
            return cmdResult.Result;
        }
    }
}
