/*
 * Converts event assignees between objects and database values. Create(assignType) maps each enum
 * value to its subclass, Create(reader, ...) reads the assign type name and the two nullable ids
 * from a row, and FillCommand writes the same three values as SQL parameters. The type is stored
 * as its enum name, so the text FillCommand writes is what Enum.Parse reads back.
 */
using System;
using System.IO;
using System.Text;
using Csla.Data;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Models.Common
{
    public static class EventAssigneeFactory
    {
        public static EventAssigneeBase Create(EventAssignTypeEnum assignType)
        {
            switch (assignType)
            {
                case EventAssignTypeEnum.AssignedUser:
                    return new AssignedUserEventAssignee();
                case EventAssignTypeEnum.TargetAgent:
                    return new TargetAgentEventAssignee();
                case EventAssignTypeEnum.CustomerAgent:
                    return new CustomerAgentEventAssignee();
                case EventAssignTypeEnum.CustomerAdministrativUser:
                    return new CustomerAdministrativUserEventAssignee();
                case EventAssignTypeEnum.TargetCreator:
                    return new TargetCreatorAssignee();
                case EventAssignTypeEnum.TargetAdministrativeUser:
                    return new TargetAdministrativeUserAssignee();
                case EventAssignTypeEnum.AssignedCalendarGroup:
                    return new AssignedCalendarGroupEventAssignee();
            }
            // Reached only for a value with no case above, such as a number cast to the enum.
            throw new InvalidDataException(string.Format("EventTypeNotDefined: {0}", assignType.ToString()));
        }
        public static EventAssigneeBase Create(SafeDataReader reader, int userIdOrdinal, int assingTypeOrdinal, int calendarGroupIdOrdinal)
        {
            // Enum.Parse matches the stored name case-sensitively and throws on a name that is not
            // a member.
            var eventType = (EventAssignTypeEnum)Enum.Parse(typeof(EventAssignTypeEnum), reader.GetString(assingTypeOrdinal));
            var eventAssignee = Create(eventType);
            // A null column leaves the id null instead of setting it to zero.
            if(!reader.IsDBNull(userIdOrdinal))
            {
                eventAssignee.UserId = reader.GetInt64(userIdOrdinal);
            }
            if (!reader.IsDBNull(calendarGroupIdOrdinal))
            {
                eventAssignee.CalendarGroupId = reader.GetInt64(calendarGroupIdOrdinal);
            }
            return eventAssignee;
        }
        public static void FillCommand(SqlCommand command, EventAssigneeBase eventAssignee, string userIdFieldName, string assignTypeFieldName, string calendarGroupIdFieldName)
        {
            command.Parameters.Add(assignTypeFieldName, SqlType.VarChar, 50).Value = eventAssignee.AssignType.ToString();

            var parameter = command.Parameters.Add(userIdFieldName, SqlType.BigInt);
            // The cast to object lets the conditional mix a long with DBNull.Value, so a null id
            // is sent as a database null.
            parameter.Value = eventAssignee.UserId.HasValue ? eventAssignee.UserId.Value : (object)DBNull.Value;

            parameter = command.Parameters.Add(calendarGroupIdFieldName, SqlType.BigInt);
            parameter.Value = eventAssignee.CalendarGroupId.HasValue ? eventAssignee.CalendarGroupId.Value : (object)DBNull.Value;
        }
    }
}
