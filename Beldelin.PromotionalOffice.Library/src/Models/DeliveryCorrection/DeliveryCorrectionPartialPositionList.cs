/*
 * Holds the position items of one partial delivery correction as a CSLA child binding list. New
 * lists come from the data portal's child creation, and GetByIndentPositionId scans the items in
 * order for a matching id.
 */
using System;
using Csla;
using Csla.Core;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.DeliveryCorrection
{
    [Serializable]
    public class DeliveryCorrectionPartialPositionList : BusinessBindingListBase<DeliveryCorrectionPartialPositionList, DeliveryCorrectionPartialPositionItem>
    {
        #region Factory Methods
        public static DeliveryCorrectionPartialPositionList CreateNew()
        {
            return DataPortal.CreateChild<DeliveryCorrectionPartialPositionList>();
        }

        public DeliveryCorrectionPartialPositionItem GetByIndentPositionId(long indentPositionId)
        {
            foreach (var position in this)
            {
                // Returns the first match, so with duplicate ids the later items are never
                // returned.
                if (position.IndentPositionId == indentPositionId)
                {
                    return position;
                }
            }

            // A missing id throws instead of returning null, so callers must be sure the id is
            // present.
            throw new IndexOutOfRangeException(string.Format("IndentPositionId not found: {0}", indentPositionId));
        }
        #endregion
    }
}
