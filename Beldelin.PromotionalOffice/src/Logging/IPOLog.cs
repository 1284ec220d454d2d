using System;

namespace Beldelin.PromotionalOffice.Logging
{
    /// <summary>
    /// The logger the parts write to; POLogManager hands out a POLogger.
    /// </summary>
    public interface IPOLog
    {
        bool IsDebugEnabled { get; }
        void Debug(object message);
        void DebugFormat(string format, params object[] args);
        void InfoFormat(string format, params object[] args);
        void Error(object message, Exception exception);
    }
}
