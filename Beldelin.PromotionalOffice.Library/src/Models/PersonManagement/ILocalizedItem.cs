/*
 * An item that carries per-language texts as ILocalizationItem entries, plus read-only Show and
 * Description values.
 */
using System.Collections.Generic;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    public interface ILocalizedItem
    {
        IEnumerable<ILocalizationItem> Texts { get; }
        string Show { get; }
        string Description { get; }
    }
}
