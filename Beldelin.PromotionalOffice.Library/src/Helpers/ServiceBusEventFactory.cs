using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.Servicebus.Messages;

namespace Beldelin.PromotionalOffice.Library.Helpers
{
    /// <summary>
    /// Creates bus events that carry the database of the signed-in user.
    /// </summary>
    public static class ServiceBusEventFactory
    {
        public static T CreateEvent<T>() where T : IPromotionalOfficeServiceBusEvent, new()
        {
            return new T { DatabaseIdentifier = PromotionalOfficePrincipalBase.User.DatabaseIdentifier };
        }
    }
}
