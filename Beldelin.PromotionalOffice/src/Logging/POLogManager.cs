/*
 * Wraps the Common.Logging logger for a type in a new POLogger on each call, and the generic
 * overload passes typeof(T).
 */
using Common.Logging;

namespace Beldelin.PromotionalOffice.Logging
{
    public class POLogManager
    {
        public static IPOLog GetLogger<T>()
        {
            return GetLogger(typeof(T));
        }

        public static IPOLog GetLogger(System.Type type)
        {
            return new POLogger(LogManager.GetLogger(type));
        }
    }
}
