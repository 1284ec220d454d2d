/*
 * Stock search argument carrying a storage location id. In StockSearchDialogCommand, an id of 0
 * adds no location filter. The first two constructors leave the search string empty.
 */
using System;

namespace Beldelin.PromotionalOffice.Library.Models.Views.SearchArguments
{
    [Serializable]
    public class StockSearchDialogArgument : StockSearchBaseArgument
    {
        private readonly int storageLocationId;

        public int StorageLocationId
        {
            get { return storageLocationId; }
        }

        public StockSearchDialogArgument()
        {
        }

        public StockSearchDialogArgument(int storageLocationId)
        {
            this.storageLocationId = storageLocationId;
        }

        public StockSearchDialogArgument(string searchstring, int storageLocationId) : base(searchstring)
        {
            this.storageLocationId = storageLocationId;
        }
    }
}
