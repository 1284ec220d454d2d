/*
 * Custom event definition with name, date rule, assignee, sort order, probability, event type,
 * visibility dependency and a category id string. Unlike the assigned event, it has no completion,
 * notice or position fields.
 */
using Beldelin.PromotionalOffice.Library.Models.Common;

namespace Beldelin.PromotionalOffice.Library.Interfaces
{
    public interface ITenderIndentCustomEvent
    {
        string Name { get; set; }

        EventDateTypeEnum EventDateType { get; set; }

        int EventDateDays { get; set; }

        EventAssigneeBase Assignee { get; set; }

        int SortNumber { get; set; }

        int? IndentProbability { get; set; }

        CustomEventTypeEnum CustomEventType { get; set; }

        long? VisibleAfterEventId { get; set; }

        long PrimaryId { get; }

        string CategorieIdString { get; set; }
    }
}
