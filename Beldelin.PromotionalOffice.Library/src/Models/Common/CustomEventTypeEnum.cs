/*
 * Serializable event types whose Description attributes hold tag strings made of the enum name
 * followed by the member name, rather than display text.
 */
using System;
using System.ComponentModel;

namespace Beldelin.PromotionalOffice.Library.Models.Common
{
    [Serializable]
    public enum CustomEventTypeEnum
    {
        [Description("CustomEventTypeEnumUnique")]
        Unique,
        [Description("CustomEventTypeEnumPosition")]
        Position,
        [Description("CustomEventTypeEnumProduct")]
        Product
    }
}
