/*
 * One text entry in a single language. Show and Description are editable, while Language is
 * exposed read-only.
 */
using System;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    public interface ILocalizationItem
    {
        String Description { get; set; }
        String Show { get; set; }
        Language Language { get; }

    }
}
