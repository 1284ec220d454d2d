/*
 * Serializable exception with the standard set of constructors. The protected constructor rebuilds
 * an instance from SerializationInfo during deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem
{
    [Serializable]
    public class UnknownSqlFailure : Exception
    {
        public UnknownSqlFailure()
        {
        }

        public UnknownSqlFailure(string message)
            : base(message)
        {
        }

        public UnknownSqlFailure(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected UnknownSqlFailure(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
