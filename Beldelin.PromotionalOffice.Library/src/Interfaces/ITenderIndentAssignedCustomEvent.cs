/*
 * Contract for a custom event assigned to a tender or indent. It holds a name, a date rule with a
 * day count, an assignee, sort order, completion state, notice and probability, plus optional
 * links to a position and to a preceding event.
 */
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.Common;

namespace Beldelin.PromotionalOffice.Library.Interfaces
{
    public interface ITenderIndentAssignedCustomEvent
    {
        string Name { get; set; }

        EventDateTypeEnum EventDateType { get; set; }

        int EventDateDays { get; set; }

        EventAssigneeBase Assignee { get; set; }

        int SortNumber { get; set; }

        bool IsComplete { get; set; }

        /// <summary>
        /// The completion date is read-only, while ShouldBeCompletedDate can be set.
        /// </summary>
        PODate DateOfCompletition { get; }

        PODate ShouldBeCompletedDate { get; set; }

        bool IsCurrentEvent { get; set; }

        string Notice { get; set; }

        int? IndentProbability { get; set; }

        long? BelongsToPositionId { get; set; }

        string BelongsToPositionOwnProductNumber { get; set; }

        long? VisibleAfterEventId { get; set; }

        long? BaseEventId { get; }

        long PrimaryId { get; }
    }
}
