/*
 * Describes who an event is assigned to. Each subclass fixes one EventAssignTypeEnum value through
 * AssignType, and the base carries an optional user id and calendar group id. Only the
 * assigned-user and assigned-calendar-group kinds have constructors that set one of these ids; the
 * other kinds get ids only through the setters, for example when EventAssigneeFactory reads a row.
 * The factory creates instances from the enum and writes them back through AssignType.
 */
using System;
using System.Xml.Serialization;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.Common
{
    /// <summary>
    /// XmlInclude lists every subclass so XmlSerializer can write and read them when a member is
    /// typed as the abstract base.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(AssignedUserEventAssignee))]
    [XmlInclude(typeof(TargetCreatorAssignee))]
    [XmlInclude(typeof(CustomerAdministrativUserEventAssignee))]
    [XmlInclude(typeof(AssignedCalendarGroupEventAssignee))]
    [XmlInclude(typeof(CustomerAgentEventAssignee))]
    [XmlInclude(typeof(TargetAdministrativeUserAssignee))]
    [XmlInclude(typeof(TargetAgentEventAssignee))]
    public abstract class EventAssigneeBase
    {
        /// <summary>
        /// The value is fixed per subclass by a getter and is not stored, so the concrete type
        /// alone decides the assign type.
        /// </summary>
        public abstract EventAssignTypeEnum AssignType
        {
            get;
        }
        /// <summary>
        /// Null means no user is linked; the factory writes null as a database null.
        /// </summary>
        public long? UserId { get; set; }
        public long? CalendarGroupId { get; set; }
    }
    [Serializable]
    public class TargetCreatorAssignee :
        EventAssigneeBase
    {
        public override EventAssignTypeEnum AssignType
        {
            get { return EventAssignTypeEnum.TargetCreator; }
        }
    }
    [Serializable]
    public class TargetAdministrativeUserAssignee :
        EventAssigneeBase
    {
        public override EventAssignTypeEnum AssignType
        {
            get { return EventAssignTypeEnum.TargetAdministrativeUser; }
        }
    }
    [Serializable]
    public class CustomerAdministrativUserEventAssignee :
        EventAssigneeBase
    {
        public override EventAssignTypeEnum AssignType
        {
            get { return EventAssignTypeEnum.CustomerAdministrativUser; }
        }
    }
    [Serializable]
    public class CustomerAgentEventAssignee :
        EventAssigneeBase
    {
        public override EventAssignTypeEnum AssignType
        {
            get { return EventAssignTypeEnum.CustomerAgent; }
        }
    }
    [Serializable]
    public class TargetAgentEventAssignee :
        EventAssigneeBase
    {
        public override EventAssignTypeEnum AssignType
        {
            get { return EventAssignTypeEnum.TargetAgent; }
        }
    }
    [Serializable]
    public class AssignedUserEventAssignee :
        EventAssigneeBase
    {
        /// <summary>
        /// The parameterless constructor lets the factory and XmlSerializer create an instance
        /// whose UserId is filled afterwards.
        /// </summary>
        public AssignedUserEventAssignee()
        {}
        public AssignedUserEventAssignee(long userId)
        {
            UserId = userId;
        }
        public override EventAssignTypeEnum AssignType
        {
            get { return EventAssignTypeEnum.AssignedUser; }
        }
    }
    [Serializable]
    public class AssignedCalendarGroupEventAssignee :
        EventAssigneeBase
    {
        public AssignedCalendarGroupEventAssignee()
        { }
        public AssignedCalendarGroupEventAssignee(long calendarGroupId)
        {
            CalendarGroupId = calendarGroupId;
        }
        public override EventAssignTypeEnum AssignType
        {
            get { return EventAssignTypeEnum.AssignedCalendarGroup; }
        }
    }
}
