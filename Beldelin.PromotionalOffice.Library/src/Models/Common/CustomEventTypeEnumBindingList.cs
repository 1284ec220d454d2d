/*
 * Binding list of CustomEventTypeEnum values with translated names, filled by the generic enum
 * list base.
 */
using System;

namespace Beldelin.PromotionalOffice.Library.Models.Common
{
    [Serializable]
    public class CustomEventTypeEnumBindingList : Beldelin.PromotionalOffice.Library.Helpers.POEnumBindingListBase<CustomEventTypeEnum>
    {
        public CustomEventTypeEnumBindingList() :
            base()
        {}  
    }
}
