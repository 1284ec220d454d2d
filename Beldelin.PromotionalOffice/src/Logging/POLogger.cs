/*
 * Adapts a Common.Logging ILog to IPOLog. Each member passes its arguments unchanged to the
 * matching ILog member, so the wrapped logger decides the level filtering and the output.
 */
using System;
using Common.Logging;

namespace Beldelin.PromotionalOffice.Logging
{
    /// <summary>
    /// IPOLog over a Common.Logging logger.
    /// </summary>
    public class POLogger : IPOLog
    {
        private readonly ILog _log;

        public POLogger(ILog log)
        {
            _log = log;
        }

        public bool IsDebugEnabled
        {
            get { return _log.IsDebugEnabled; }
        }

        public void Debug(object message)
        {
            _log.Debug(message);
        }

        public void DebugFormat(string format, params object[] args)
        {
            // The args array goes on as the params array itself, not wrapped as a single argument.
            _log.DebugFormat(format, args);
        }

        public void InfoFormat(string format, params object[] args)
        {
            _log.InfoFormat(format, args);
        }

        public void Error(object message, Exception exception)
        {
            _log.Error(message, exception);
        }
    }
}
