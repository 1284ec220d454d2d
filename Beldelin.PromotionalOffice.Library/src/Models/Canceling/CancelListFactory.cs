/*
 * Creates an empty CancelList as a child object through the CSLA data portal.
 */
using Csla;

namespace Beldelin.PromotionalOffice.Library.Models.Canceling
{
    public partial class CancelList
    {
        public static CancelList CreateList()
        {
            return DataPortal.CreateChild<CancelList>();
        }
    }
}
