/*
 * A list of DirectDispatchDialogItem objects with a lookup by key.
 */
using Csla;

namespace Beldelin.PromotionalOffice.Library.Models.OrderManagement
{
    public class DirectDispatchDialogList : DisposableBusinessListBase<DirectDispatchDialogList, DirectDispatchDialogItem>
    {
        /// <summary>
        /// Linear search that returns the first item whose PrimaryId matches, or null if none does;
        /// PrimaryType is not compared.
        /// </summary>
        public DirectDispatchDialogItem GetByPrimaryId(long primaryId)
        {
            foreach (var directDispatchDialogItem in this)
            {
                if (directDispatchDialogItem.PrimaryId == primaryId)
                    return directDispatchDialogItem;
            }
            return null;
        }
    }
}
