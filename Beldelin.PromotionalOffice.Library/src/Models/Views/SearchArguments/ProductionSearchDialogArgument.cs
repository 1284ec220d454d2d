/*
 * Production search argument that carries a storage location id along with the search string.
 */
using System;

namespace Beldelin.PromotionalOffice.Library.Models.Views.SearchArguments
{
    [Serializable]
    public class ProductionSearchDialogArgument : ProductionSearchBaseArgument
    {
        private readonly int storageLocationId;

        public int StorageLocationId
        {
            get { return storageLocationId; }
        }

        public ProductionSearchDialogArgument(string searchstring, int storageLocationId):base(searchstring)
        {
            this.storageLocationId = storageLocationId;
        }
    }
}
