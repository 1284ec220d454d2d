/*
 * Declares sixteen constants numbered 0 to 15. No member has an explicit value, so each number is
 * the member's position: InsertDate is 12 and Sortnumber is 15. Inserting a member shifts every
 * later one.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum CustomerUserEventHistoryViewColumns
    {
        CustomerUserEventHistoryId,
        CustomerUserEventId,
        CustomerId,
        UserId,
        UserNameBackup,
        UserLastNameBackup,
        AgentId,
        AgentNameBackup,
        AgentLastNameBackup,
        Notiz,
        CustomerUserEventNameBackup,
        CustomerUserEventDescriptionBackup,
        InsertDate,
        SollEndDate,
        EndDate,
        Sortnumber,
    }
}
