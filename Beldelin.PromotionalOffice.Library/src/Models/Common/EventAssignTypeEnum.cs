/*
 * Seven kinds of event assignee, numbered implicitly from 0 (TargetAgent) to 6
 * (AssignedCalendarGroup).
 */
namespace Beldelin.PromotionalOffice.Library.Models.Common
{
    public enum EventAssignTypeEnum
    {
        TargetAgent,
        AssignedUser,
        CustomerAgent,
        CustomerAdministrativUser,
        TargetCreator,
        TargetAdministrativeUser,
        AssignedCalendarGroup
    }
}
